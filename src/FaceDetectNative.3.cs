/*
 * Declares the same three native face-detection calls twice: once bound to the facedetect library
 * and once to facedetect64. A cascade handle is set up by InitializeCascade, used by DetectFaces
 * and released by FreeCascade, each through a pointer to the caller's handle variable.
 */
using System;
using System.Runtime.InteropServices;

public static class FaceDetectNative
{
    private const string LibraryName = "facedetect";
    private const string LibraryName64 = "facedetect64";

    [DllImport("facedetect", EntryPoint = "InitializeCascade", CallingConvention = CallingConvention.Cdecl)]
    public static extern unsafe int InitializeCascade(IntPtr* cascade, [MarshalAs(UnmanagedType.LPStr)] string cascadePath);

    [DllImport("facedetect", EntryPoint = "FreeCascade", CallingConvention = CallingConvention.Cdecl)]
    public static extern unsafe void FreeCascade(IntPtr* cascade);

    [DllImport("facedetect", EntryPoint = "DetectFaces", CallingConvention = CallingConvention.Cdecl)]
    public static extern unsafe int DetectFaces(byte* image, int width, int height, int stride, int minSize, int maxSize, int minNeighbors, int maxFaces, double scaleFactor, IntPtr* cascade, int* faceX, int* faceY, int* faceWidth, int* faceHeight);

    [DllImport("facedetect64", EntryPoint = "InitializeCascade", CallingConvention = CallingConvention.Cdecl)]
    public static extern unsafe int InitializeCascade64(IntPtr* cascade, [MarshalAs(UnmanagedType.LPStr)] string cascadePath);

    [DllImport("facedetect64", EntryPoint = "FreeCascade", CallingConvention = CallingConvention.Cdecl)]
    public static extern unsafe void FreeCascade64(IntPtr* cascade);

    [DllImport("facedetect64", EntryPoint = "DetectFaces", CallingConvention = CallingConvention.Cdecl)]
    public static extern unsafe int DetectFaces64(byte* image, int width, int height, int stride, int minSize, int maxSize, int minNeighbors, int maxFaces, double scaleFactor, IntPtr* cascade, int* faceX, int* faceY, int* faceWidth, int* faceHeight);
}

/*
 * Binds three cdecl functions from each of two native libraries, one without a suffix and one with
 * the 64 suffix: cascade setup from a file path, cascade release, and detection over a raw pixel
 * buffer. A cascade handle made by one library's InitializeCascade is passed by address to that
 * same library's DetectFaces and released by its own FreeCascade. Mixing the two sets hands a
 * handle to code that did not create it.
 */
using System;
using System.Runtime.InteropServices;

public static class FaceDetectNative
{
    private const string LibraryName = "facedetect";
    private const string LibraryName64 = "facedetect64";

    /// <summary>
    /// ccPtr is the address of an IntPtr that receives the handle. The path is marshalled as LPStr,
    /// an ANSI string, so characters outside the system code page may not reach the native side
    /// intact.
    /// </summary>
    [DllImport(LibraryName, EntryPoint = "InitializeCascade", CallingConvention = CallingConvention.Cdecl)]
    public static extern unsafe int InitializeCascade(IntPtr* ccPtr, [MarshalAs(UnmanagedType.LPStr)] string cascadeFilePath);

    [DllImport(LibraryName, EntryPoint = "FreeCascade", CallingConvention = CallingConvention.Cdecl)]
    public static extern unsafe void FreeCascade(IntPtr* ccPtr);

    /// <summary>
    /// src is a byte pointer to the image, with srcStep as its row step. The four face-size bounds
    /// and scaleFactor go through unchanged. faceBlockCountPtr, rectX, rectY and rectSize are int
    /// pointers whose memory the caller provides.
    /// </summary>
    [DllImport(LibraryName, EntryPoint = "DetectFaces", CallingConvention = CallingConvention.Cdecl)]
    public static extern unsafe int DetectFaces(byte* src, int srcWidth, int srcHeight, int srcStep, int minFaceHeight, int minFaceWidth, int maxFaceHeight, int maxFaceWidth, double scaleFactor, IntPtr* ccPtr, int* faceBlockCountPtr, int* rectX, int* rectY, int* rectSize);

    /// <summary>
    /// These bind the same export names in the 64-suffixed library and differ from the ones above
    /// only in the DLL and the managed name, so the two signatures must be changed together.
    /// </summary>
    [DllImport(LibraryName64, EntryPoint = "InitializeCascade", CallingConvention = CallingConvention.Cdecl)]
    public static extern unsafe int InitializeCascade64(IntPtr* ccPtr, [MarshalAs(UnmanagedType.LPStr)] string cascadeFilePath);

    [DllImport(LibraryName64, EntryPoint = "FreeCascade", CallingConvention = CallingConvention.Cdecl)]
    public static extern unsafe void FreeCascade64(IntPtr* ccPtr);

    [DllImport(LibraryName64, EntryPoint = "DetectFaces", CallingConvention = CallingConvention.Cdecl)]
    public static extern unsafe int DetectFaces64(byte* src, int srcWidth, int srcHeight, int srcStep, int minFaceHeight, int minFaceWidth, int maxFaceHeight, int maxFaceWidth, double scaleFactor, IntPtr* ccPtr, int* faceBlockCountPtr, int* rectX, int* rectY, int* rectSize);
}

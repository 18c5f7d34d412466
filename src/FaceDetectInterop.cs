/*
 * Declares cdecl bindings to a native face-detection library. A second set of methods, suffixed
 * 64, binds the same entry names in a second library, and nothing here picks between the two sets.
 * A cascade handle is filled by InitializeCascade from a file path, passed by pointer to
 * DetectFaces and released by FreeCascade. Because each set lives in its own library, a handle
 * should stay with the set that created it.
 */
using System;
using System.Runtime.InteropServices;

public static class FaceDetectInterop
{
    private const string LibraryName32 = "facedetect";
    private const string LibraryName64 = "facedetect64";

    [DllImport(LibraryName32, EntryPoint = "InitializeCascade", CallingConvention = CallingConvention.Cdecl)]
    public static extern unsafe int InitializeCascade(IntPtr* cascade, [MarshalAs(UnmanagedType.LPStr)] string cascadePath);

    [DllImport(LibraryName32, EntryPoint = "FreeCascade", CallingConvention = CallingConvention.Cdecl)]
    public static extern unsafe void FreeCascade(IntPtr* cascade);

    /// <summary>
    /// The image is a raw byte pointer described by width, height, stride and channel count. The
    /// left, top, right and bottom arguments are raw int pointers. All of these must point to fixed
    /// or unmanaged memory during the call.
    /// </summary>
    [DllImport(LibraryName32, EntryPoint = "DetectFaces", CallingConvention = CallingConvention.Cdecl)]
    public static extern unsafe int DetectFaces(byte* image, int width, int height, int stride, int channels, int minSize, int maxSize, int minNeighbors, double scaleFactor, IntPtr* cascade, int* left, int* top, int* right, int* bottom);

    [DllImport(LibraryName64, EntryPoint = "InitializeCascade", CallingConvention = CallingConvention.Cdecl)]
    public static extern unsafe int InitializeCascade64(IntPtr* cascade, [MarshalAs(UnmanagedType.LPStr)] string cascadePath);

    [DllImport(LibraryName64, EntryPoint = "FreeCascade", CallingConvention = CallingConvention.Cdecl)]
    public static extern unsafe void FreeCascade64(IntPtr* cascade);

    [DllImport(LibraryName64, EntryPoint = "DetectFaces", CallingConvention = CallingConvention.Cdecl)]
    public static extern unsafe int DetectFaces64(byte* image, int width, int height, int stride, int channels, int minSize, int maxSize, int minNeighbors, double scaleFactor, IntPtr* cascade, int* left, int* top, int* right, int* bottom);
}

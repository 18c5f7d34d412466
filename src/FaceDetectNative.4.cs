/*
 * Declares P/Invoke bindings for three native face detection entry points, bound twice: once to
 * the "facedetect" library and once to "facedetect64". A caller initializes a cascade handle,
 * passes it to DetectFaces along with a raw image buffer, its size and stride, and the size
 * limits, then frees it. All pointers require an unsafe context, with the buffers pinned or
 * stack-held for the duration of the call.
 */
using System;
using System.Runtime.InteropServices;

public static class FaceDetectNative
{
    /// <summary>
    /// The platform loader resolves the library at the first call into a method bound to it, so a
    /// missing library raises DllNotFoundException then, not when the type loads.
    /// </summary>
    private const string LibraryName = "facedetect";
    private const string LibraryName64 = "facedetect64";

    /// <summary>
    /// The path marshals as a null-terminated ANSI string, and the handle is written through the
    /// IntPtr pointer, so pass the address of a local or pinned IntPtr.
    /// </summary>
    [DllImport(LibraryName, EntryPoint = "InitializeCascade", CallingConvention = CallingConvention.Cdecl)]
    public static extern unsafe int InitializeCascade(IntPtr* cascade, [MarshalAs(UnmanagedType.LPStr)] string cascadePath);

    [DllImport(LibraryName, EntryPoint = "FreeCascade", CallingConvention = CallingConvention.Cdecl)]
    public static extern unsafe void FreeCascade(IntPtr* cascade);

    [DllImport(LibraryName, EntryPoint = "DetectFaces", CallingConvention = CallingConvention.Cdecl)]
    public static extern unsafe int DetectFaces(byte* image, int width, int height, int stride, int minWidth, int minHeight, int maxWidth, int maxHeight, double scaleFactor, IntPtr* cascade, int* x, int* y, int* w, int* h);

    /// <summary>
    /// These bindings use the same entry points in the second library; a handle made here belongs
    /// to that module, so pair it with FreeCascade64 and DetectFaces64.
    /// </summary>
    [DllImport(LibraryName64, EntryPoint = "InitializeCascade", CallingConvention = CallingConvention.Cdecl)]
    public static extern unsafe int InitializeCascade64(IntPtr* cascade, [MarshalAs(UnmanagedType.LPStr)] string cascadePath);

    [DllImport(LibraryName64, EntryPoint = "FreeCascade", CallingConvention = CallingConvention.Cdecl)]
    public static extern unsafe void FreeCascade64(IntPtr* cascade);

    [DllImport(LibraryName64, EntryPoint = "DetectFaces", CallingConvention = CallingConvention.Cdecl)]
    public static extern unsafe int DetectFaces64(byte* image, int width, int height, int stride, int minWidth, int minHeight, int maxWidth, int maxHeight, double scaleFactor, IntPtr* cascade, int* x, int* y, int* w, int* h);
}

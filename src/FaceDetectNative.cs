/*
 * Declares P/Invoke bindings to two builds of a native face-detection library, one loaded as
 * "facedetect" and one as "facedetect64". Each build exposes the same three Cdecl exports:
 * InitializeCascade, DetectFaces and FreeCascade. InitializeCascade and FreeCascade both take a
 * pointer to an IntPtr for the cascade handle. Every method is unsafe, so callers must pass pinned
 * or stack pointers.
 */
using System;
using System.Runtime.InteropServices;

public static class FaceDetectNative {
    /// <summary>
    /// The runtime's native loader resolves these names, and having two constants lets both builds
    /// be bound side by side.
    /// </summary>
    const string LibraryName = "facedetect";
    const string LibraryName64 = "facedetect64";

    /// <summary>
    /// The cascade path is marshalled as an ANSI null-terminated string (LPStr).
    /// </summary>
    [DllImport(LibraryName,
        EntryPoint = "InitializeCascade", CallingConvention = CallingConvention.Cdecl)]
    public static extern unsafe int InitializeCascade(IntPtr* cascasdePtr,
        [MarshalAs(UnmanagedType.LPStr)] string cascadePath);

    [DllImport(LibraryName,
        EntryPoint = "FreeCascade", CallingConvention = CallingConvention.Cdecl)]
    public static extern unsafe void FreeCascade(IntPtr* cascadePtr);

    /// <summary>
    /// Results come back through the pointer arguments facesize, x, y, width and height, and the
    /// int return comes straight from native code.
    /// </summary>
    [DllImport(LibraryName,
        EntryPoint = "DetectFaces", CallingConvention = CallingConvention.Cdecl)]
    public static extern unsafe int DetectFaces(byte* imageData, int imageWidth, int imageHeight,
        int imageStride, int imageComponentCount, int faceMinWidth, int faceMinHeight, int faceMaxWidth,
        double scaleFactor, IntPtr* facesize, int* x, int* y, int* width, int* height);

    /// <summary>
    /// These bind to facedetect64 through methods with a 64 suffix, while EntryPoint keeps the
    /// native export names the same.
    /// </summary>
    [DllImport(LibraryName64,
        EntryPoint = "InitializeCascade", CallingConvention = CallingConvention.Cdecl)]
    public static extern unsafe int InitializeCascade64(IntPtr* cascasdePtr,
        [MarshalAs(UnmanagedType.LPStr)] string cascadePath);

    [DllImport(LibraryName64,
        EntryPoint = "FreeCascade", CallingConvention = CallingConvention.Cdecl)]
    public static extern unsafe void FreeCascade64(IntPtr* cascadePtr);

    [DllImport(LibraryName64,
        EntryPoint = "DetectFaces", CallingConvention = CallingConvention.Cdecl)]
    public static extern unsafe int DetectFaces64(byte* imageData, int imageWidth, int imageHeight,
        int imageStride, int imageComponentCount, int faceMinWidth, int faceMinHeight, int faceMaxWidth,
        double scaleFactor, IntPtr* facesize, int* x, int* y, int* width, int* height);
}

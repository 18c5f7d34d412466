/*
 * Declares native face-detection bindings with Cdecl calls in two matching sets. One set binds to
 * facedetect and the 64-suffixed set binds the same entry points in facedetect64.
 * InitializeCascade builds a cascade handle from a classifier file, DetectFaces runs cascades over
 * a pixel buffer, and FreeCascade takes a cascade handle.
 */
using System;
using System.Runtime.InteropServices;


public static class FaceDetectNative
{
    const string LibraryName = "facedetect";
    const string LibraryName64 = "facedetect64";

    /// <summary>
    /// Writes the created handle through result; the file name is marshalled as an ANSI string and
    /// the int result is returned unchanged.
    /// </summary>
    [DllImport(LibraryName, EntryPoint = "InitializeCascade", CallingConvention = CallingConvention.Cdecl)]
    public static unsafe extern int InitializeCascade(
        IntPtr *result,
        [MarshalAs(UnmanagedType.LPStr)]
        string classifierFileName
    );

    [DllImport(LibraryName, EntryPoint = "FreeCascade", CallingConvention = CallingConvention.Cdecl)]
    public static unsafe extern void FreeCascade(
        IntPtr *cascade
    );

    /// <summary>
    /// Takes a pixel buffer and its size, a mask rectangle, a skip edge, a scale, and cascade
    /// handles with a pointer to their count; coordinates and diameters are written to
    /// caller-supplied buffers.
    /// </summary>
    [DllImport(LibraryName, EntryPoint = "DetectFaces", CallingConvention = CallingConvention.Cdecl)]
    public static unsafe extern int DetectFaces(
        byte *source,
        int width,
        int height,
        int maskX,
        int maskY,
        int maskW,
        int maskH,
        int skipEdge,
        double scale,
        IntPtr *cascades,
        int *cascadeCount,
        int *outputXs,
        int *outputYs,
        int *outputDiameters
    );

    [DllImport(LibraryName64, EntryPoint = "InitializeCascade", CallingConvention = CallingConvention.Cdecl)]
    public static unsafe extern int InitializeCascade64(
        IntPtr *result,
        [MarshalAs(UnmanagedType.LPStr)]
        string classifierFileName
    );

    [DllImport(LibraryName64, EntryPoint = "FreeCascade", CallingConvention = CallingConvention.Cdecl)]
    public static unsafe extern void FreeCascade64(
        IntPtr* cascade
    );

    [DllImport(LibraryName64, EntryPoint = "DetectFaces", CallingConvention = CallingConvention.Cdecl)]
    public static unsafe extern int DetectFaces64(
        byte* source,
        int width,
        int height,
        int maskX,
        int maskY,
        int maskW,
        int maskH,
        int skipEdge,
        double scale,
        IntPtr* cascades,
        int* cascadeCount,
        int* outputXs,
        int* outputYs,
        int* outputDiameters
    );
}

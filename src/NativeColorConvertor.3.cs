/*
 * Binds to a native library for converting pixel format and size. A caller creates a context for
 * the source and destination formats and sizes, converts buffers through it, then frees it. The
 * context is passed by ref to each call, and all three calls return an int status.
 */
#region

using System;
using System.Runtime.InteropServices;
using Gardalor.PlatformInvoke.FFmpeg;

#endregion

internal static class NativeColorConvertor
{
    const string LibraryName = "McLibav";
    /// <summary>
    /// The Cdecl calling convention must match the native export, because a mismatch corrupts the
    /// stack.
    /// </summary>
    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    public static extern int CreateColorConvertor(ref IntPtr context, FFmpegPixelFormat srcFormat, int srcWidth, int srcHeight,
        FFmpegPixelFormat dstFormat, int dstWidth, int dstHeight, SwsFlags flags);

    /// <summary>
    /// src and dst are unmanaged pointers with their sizes in bytes, so both buffers must stay
    /// valid and pinned for the whole call.
    /// </summary>
    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    public static extern int Convert(ref IntPtr context, IntPtr src, uint srcSize, IntPtr dst, uint dstSize);

    /// <summary>
    /// The context is taken by ref so the native side can update the handle when it frees the
    /// context.
    /// </summary>
    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    public static extern int FreeColorConvertor(ref IntPtr context);
}

/*
 * Binds the native McLibav converter as three cdecl calls. CreateColorConvertor builds a handle
 * for a source and destination pixel format and size, Convert uses it to turn one buffer into
 * another, and FreeColorConvertor releases it.
 */
using Gardalor.PlatformInvoke.FFmpeg;
using System;
using System.Runtime.InteropServices;

internal static class ColorConvertorNative
{
    private const string LibraryName = "McLibav";

    /// <summary>
    /// The handle is passed by ref so the native side can write the new handle into the caller's
    /// variable. Convert and FreeColorConvertor then take that same variable.
    /// </summary>
    [DllImport("McLibav", EntryPoint = "CreateColorConvertor", CallingConvention = CallingConvention.Cdecl)]
    public static extern int CreateColorConvertor(ref IntPtr convertor, FFmpegPixelFormat srcFormat, int srcWidth, int srcHeight, FFmpegPixelFormat dstFormat, int dstWidth, int dstHeight, SwsFlags flags);

    [DllImport("McLibav", EntryPoint = "Convert", CallingConvention = CallingConvention.Cdecl)]
    public static extern int Convert(ref IntPtr convertor, IntPtr src, uint srcSize, IntPtr dst, uint dstSize);

    [DllImport("McLibav", EntryPoint = "FreeColorConvertor", CallingConvention = CallingConvention.Cdecl)]
    public static extern int FreeColorConvertor(ref IntPtr convertor);
}

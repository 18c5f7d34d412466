/*
 * Declares P/Invoke entry points into the native McLibav library to create, run and free a
 * converter between pixel formats and frame sizes, all using the cdecl convention. Each call takes
 * the converter handle by ref: Create fills it from the source and target format, width and height
 * and the scaling flags, Convert uses it to go from a source buffer to a target buffer with their
 * byte sizes, and Free releases it. Each returns an int.
 */
using System;
using System.Runtime.InteropServices;
using Gardalor.PlatformInvoke.FFmpeg;

internal static class ColorConvertorNative
{
    private const string LibraryName = "McLibav";

    [DllImport(LibraryName, EntryPoint = "CreateColorConvertor", CallingConvention = CallingConvention.Cdecl)]
    public static extern int CreateColorConvertor(ref IntPtr convertor, FFmpegPixelFormat sourceFormat, int sourceWidth, int sourceHeight, FFmpegPixelFormat targetFormat, int targetWidth, int targetHeight, SwsFlags flags);

    [DllImport(LibraryName, EntryPoint = "Convert", CallingConvention = CallingConvention.Cdecl)]
    public static extern int Convert(ref IntPtr convertor, IntPtr source, uint sourceSize, IntPtr target, uint targetSize);

    [DllImport(LibraryName, EntryPoint = "FreeColorConvertor", CallingConvention = CallingConvention.Cdecl)]
    public static extern int FreeColorConvertor(ref IntPtr convertor);
}

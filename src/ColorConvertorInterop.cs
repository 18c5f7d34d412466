/*
 * Declares cdecl bindings to a native pixel-format converter, to be used in this order.
 * CreateColorConvertor fills a handle for a source format and size, a target format and size, and
 * scaling flags. Convert writes a converted source buffer into a target buffer through that
 * handle. FreeColorConvertor releases the handle.
 */
using System;
using System.Runtime.InteropServices;
using Gardalor.PlatformInvoke.FFmpeg;

internal static class ColorConvertorInterop
{
    private const string LibraryName = "McLibav";

    [DllImport(LibraryName, EntryPoint = "CreateColorConvertor", CallingConvention = CallingConvention.Cdecl)]
    public static extern int CreateColorConvertor(ref IntPtr convertor, FFmpegPixelFormat sourceFormat, int sourceWidth, int sourceHeight, FFmpegPixelFormat targetFormat, int targetWidth, int targetHeight, SwsFlags flags);

    /// <summary>
    /// Both buffers are raw pointers passed with their sizes, so their memory must stay allocated
    /// for the whole call.
    /// </summary>
    [DllImport(LibraryName, EntryPoint = "Convert", CallingConvention = CallingConvention.Cdecl)]
    public static extern int Convert(ref IntPtr convertor, IntPtr source, uint sourceSize, IntPtr target, uint targetSize);

    [DllImport(LibraryName, EntryPoint = "FreeColorConvertor", CallingConvention = CallingConvention.Cdecl)]
    public static extern int FreeColorConvertor(ref IntPtr convertor);
}

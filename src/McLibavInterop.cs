/*
 * Cdecl bindings into the native McLibav library for pixel-format conversion. CreateColorConvertor
 * fills a handle from the source and destination format and size. Convert copies between native
 * buffers, and FreeColorConvertor releases the handle. The handle is passed by ref to all three
 * calls, and each returns an int.
 */
using Gardalor.PlatformInvoke.FFmpeg;
using System.Runtime.InteropServices;

internal static class McLibavInterop
{
    private const string LibraryName = "McLibav";
    [DllImport(@"McLibav", EntryPoint = "CreateColorConvertor", CallingConvention = CallingConvention.Cdecl)]
    public static extern int CreateColorConvertor(ref nint convertor,
        FFmpegPixelFormat srcFormat, int srcWidth, int srcHeight,
        FFmpegPixelFormat dstFormat, int dstWidth, int dstHeight, SwsFlags flags);
    /// <summary>
    /// Buffers are raw native pointers with uint sizes.
    /// </summary>
    [DllImport(@"McLibav", EntryPoint = "Convert", CallingConvention = CallingConvention.Cdecl)]
    public static extern int Convert(ref nint convertor,
        nint src, uint srcSize, nint dst, uint dstSize);  
    [DllImport(@"McLibav", EntryPoint = "FreeColorConvertor", CallingConvention = CallingConvention.Cdecl)]
    public static extern int FreeColorConvertor(ref nint convertor);

}

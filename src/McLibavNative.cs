using Gardalor.PlatformInvoke.FFmpeg;
using System;
using System.Runtime.InteropServices;

internal static class McLibavNative
{
    /// <summary>
    /// Resolved by the loader at first call; every method here uses Cdecl, so the native exports
    /// must match that convention or the stack is corrupted.
    /// </summary>
    private const string LibraryName = "McLibav";

    [DllImport(LibraryName, EntryPoint = "CreateColorConvertor", ExactSpelling = false, CallingConvention = CallingConvention.Cdecl)]
    public static extern Int32 CreateColorConvertor(ref IntPtr convertor, FFmpegPixelFormat sourceFormat, Int32 sourceWidth, Int32 sourceHeight, FFmpegPixelFormat destinationFormat, Int32 destinationWidth, Int32 destinationHeight, SwsFlags flags);

    [DllImport(LibraryName, EntryPoint = "Convert", ExactSpelling = false, CallingConvention = CallingConvention.Cdecl)]
    public static extern Int32 Convert(ref IntPtr convertor, IntPtr source, UInt32 sourceSize, IntPtr destination, UInt32 destinationSize);

    [DllImport(LibraryName, EntryPoint = "FreeColorConvertor", ExactSpelling = false, CallingConvention = CallingConvention.Cdecl)]
    public static extern Int32 FreeColorConvertor(ref IntPtr convertor);
}

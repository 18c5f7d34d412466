/*
 * Declares an error-observer callback contract and P/Invoke bindings to native pixel-format
 * conversion functions. The context handle that CreateColorConvertor fills is passed by reference
 * to Convert and to FreeColorConvertor.
 */
using System;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Threading;
using System.Windows.Threading;
using Gardalor;


internal interface IErrorObserver
{
    void OnError(Exception ex);
    void OnRecovered();
}


internal static class NativeColorConvertor
{
    private const string LibraryName = "McLibav";

    /// <summary>
    /// Source and destination sizes and pixel formats are fixed when the context is built. Cdecl
    /// must match the native export, or the stack is left unbalanced after each call.
    /// </summary>
    [System.Runtime.InteropServices.DllImport(LibraryName, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    public static extern Int32 CreateColorConvertor(ref IntPtr ptrSwsContext, Gardalor.PlatformInvoke.FFmpeg.FFmpegPixelFormat srcFfmpegFmt, Int32 srcWidth, Int32 srcHeight,
        Gardalor.PlatformInvoke.FFmpeg.FFmpegPixelFormat dstFfmpegFmt, Int32 dstWidth, Int32 dstHeight, Gardalor.PlatformInvoke.FFmpeg.SwsFlags flags);

    /// <summary>
    /// Each stride gives the byte length of one row in its buffer.
    /// </summary>
    [System.Runtime.InteropServices.DllImport(LibraryName, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    public static extern Int32 Convert(ref IntPtr ptrSwsContext, IntPtr intPtrFrom, UInt32 srcStride, IntPtr intPtrTo, UInt32 destStride);

    [System.Runtime.InteropServices.DllImport(LibraryName, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    public static extern Int32 FreeColorConvertor(ref IntPtr ptrSwsContext);
}



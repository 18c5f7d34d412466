/*
 * P/Invoke bindings to a native library for pixel-format and size conversion using the cdecl
 * convention. A caller creates a converter handle, passes that handle to Convert for each frame,
 * then frees it. The int results are returned as-is, and SetLastError is off, so no Win32 error
 * code is captured.
 */
using System;
using System.Runtime.InteropServices;

using Gardalor.PlatformInvoke.FFmpeg;

internal static class NativeColorConvertor
{
    private const string LibAVLib = "McLibav";

    /// <summary>
    /// Fills the handle through the ref parameter from the input format and size, the output format
    /// and size, and scaling flags.
    /// </summary>
    [DllImport(LibAVLib, CallingConvention = CallingConvention.Cdecl, SetLastError = false)]
    public static extern int CreateColorConvertor(ref IntPtr sws,
       FFmpegPixelFormat iformat,
       int iWidth,
       int iHeight,
       FFmpegPixelFormat oformat,
       int oWidth,
       int oHeight,
       SwsFlags flag);

    /// <summary>
    /// Reads the input buffer and writes the output buffer, each with its own row stride in bytes,
    /// through the handle created above.
    /// </summary>
    [DllImport(LibAVLib, CallingConvention = CallingConvention.Cdecl, SetLastError = false)]
    public static extern int Convert(ref IntPtr sws, IntPtr inPtr, uint inStride, IntPtr outPtr, uint outStride);

    [DllImport(LibAVLib, CallingConvention = CallingConvention.Cdecl, SetLastError = false)]
    public static extern int FreeColorConvertor(ref IntPtr sws);
}

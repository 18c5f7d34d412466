/*
 * P/Invoke bindings, with cdecl calls, to color-conversion functions in the McLibav native
 * library. A convertor handle is created for a source and destination pixel format and size,
 * passed by ref to Convert with source and destination buffers and their byte sizes, and finally
 * freed. Each function returns an int.
 */
using System;
using System.Runtime.InteropServices;
using Gardalor.PlatformInvoke.FFmpeg;

static class NativeColorConvertor {
	const string LibraryName = "McLibav";
	[DllImport(LibraryName, EntryPoint = "CreateColorConvertor", CallingConvention = CallingConvention.Cdecl)]
	public extern static int CreateColorConvertor(ref IntPtr convertor, FFmpegPixelFormat srcFormat, int srcWidth, int srcHeight, FFmpegPixelFormat dstFormat, int dstWidth, int dstHeight, SwsFlags flags);
	[DllImport(LibraryName, EntryPoint = "Convert", CallingConvention = CallingConvention.Cdecl)]
	public extern static int Convert(ref IntPtr convertor, IntPtr src, UInt32 srcSize, IntPtr dst, UInt32 dstSize);
	[DllImport(LibraryName, EntryPoint = "FreeColorConvertor", CallingConvention = CallingConvention.Cdecl)]
	public extern static int FreeColorConvertor(ref IntPtr convertor);
}

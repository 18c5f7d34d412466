/*
 * Declares the P/Invoke entry points of one native image library, all using the cdecl calling
 * convention, and adds managed wrappers for its YCbCr-to-BGR conversions. The declarations take
 * raw pointers, so callers must pin or own the memory for the length of each call. Some take
 * pointer-to-pointer arguments through which buffer addresses are exchanged. Each wrapper pins its
 * two arrays and calls one conversion. It returns the native status unchanged, or -1 after logging
 * any managed exception.
 */
using System;
using System.Runtime.InteropServices;
using Gardalor;

public static class JpegDecoderNative
{
	/// <summary>
	/// The attributes below spell the library name out as literals, so a rename must be made in
	/// each of them as well as here.
	/// </summary>
	private const string LibraryName = "ippJpegDecoder";

	/// <summary>
	/// Results come back through the pointer arguments, so each must point at storage the caller
	/// owns.
	/// </summary>
	[DllImport("ippJpegDecoder", EntryPoint = "DecodeFrameFormat", CallingConvention = CallingConvention.Cdecl)]
	public unsafe static extern int DecodeFrameFormat(byte* source, int sourceLength, int* width, int* height, int* channels, Ipp_JPEG_COLOR* color, Ipp_JPEG_SAMPLING* sampling, Ipp_JPEG_MODE* mode, int* precision);

	/// <summary>
	/// destination and yCbCrBuffer are pointer-to-pointer, so the native side can hand buffer
	/// addresses back; FreeImage and FreeYCbCr take the same byte** shape.
	/// </summary>
	[DllImport("ippJpegDecoder", EntryPoint = "DecodeFrame", CallingConvention = CallingConvention.Cdecl)]
	public unsafe static extern int DecodeFrame(byte* source, int sourceLength, int options, byte** destination, int* width, int* height, int* channels, byte** yCbCrBuffer, byte* colorFormat, double* decodeTime);

	/// <summary>
	/// destinationLength is passed by pointer; IppImageProcessor.EncodeFrameWithQuality sends an
	/// initial value this way and reads the result back.
	/// </summary>
	[DllImport("ippJpegDecoder", EntryPoint = "EncodeFrameEx", CallingConvention = CallingConvention.Cdecl)]
	public unsafe static extern int EncodeFrameEx(byte* source, int width, int height, int channels, int stride, byte* destination, int* destinationLength, int quality);

	[DllImport("ippJpegDecoder", EntryPoint = "EncodeFrame", CallingConvention = CallingConvention.Cdecl)]
	public unsafe static extern int EncodeFrame(byte* source, int width, int height, int channels, int stride, byte* destination, int* destinationLength);

	[DllImport("ippJpegDecoder", EntryPoint = "RotateFrame", CallingConvention = CallingConvention.Cdecl)]
	public unsafe static extern int RotateFrame(byte* source, int width, int height, int channels, int stride, byte* destination, int rotatedWidth, int rotatedHeight, int destinationStride, int angle);

	/// <summary>
	/// Source and destination are pointers to pointers; the IppImageProcessor wrappers pass the
	/// addresses of local pointer variables.
	/// </summary>
	[DllImport("ippJpegDecoder", EntryPoint = "ConvertTo32Bpp", CallingConvention = CallingConvention.Cdecl)]
	public unsafe static extern int ConvertTo32Bpp(byte** source, byte** destination, int width, int height, int sourceStep, int destinationStep, int mode);

	[DllImport("ippJpegDecoder", EntryPoint = "ConvertToGray", CallingConvention = CallingConvention.Cdecl)]
	public unsafe static extern int ConvertToGray(byte** source, byte** destination, int width, int height, int sourceStep, int destinationStep, int mode);

	/// <summary>
	/// Returns void, so native failures cannot be reported to managed callers.
	/// </summary>
	[DllImport("ippJpegDecoder", EntryPoint = "FastImageCopy", CallingConvention = CallingConvention.Cdecl)]
	public unsafe static extern void FastImageCopy(byte* source, byte* destination, int width, int height, int stride);

	/// <summary>
	/// The managed name drops the underscore of the native export; EntryPoint binds the two.
	/// </summary>
	[DllImport("ippJpegDecoder", EntryPoint = "ScaleBitmap24_ByRust", CallingConvention = CallingConvention.Cdecl)]
	public unsafe static extern int ScaleBitmap24ByRust(byte** source, byte** destination, int sourceWidth, int sourceHeight, int sourceStride, int destinationWidth, int destinationHeight, int destinationStride);

	/// <summary>
	/// IppScaleQuality is marshalled as the enum's underlying integer value.
	/// </summary>
	[DllImport("ippJpegDecoder", EntryPoint = "ScaleBitmap", CallingConvention = CallingConvention.Cdecl)]
	public unsafe static extern int ScaleBitmap(byte** source, byte** destination, int sourceWidth, int sourceHeight, int sourceStride, int destinationWidth, int destinationHeight, int destinationStride, int channels, IppScaleQuality quality);

	[DllImport("ippJpegDecoder", EntryPoint = "FreeImage", CallingConvention = CallingConvention.Cdecl)]
	public unsafe static extern void FreeImage(byte** image);

	[DllImport("ippJpegDecoder", EntryPoint = "FreeYCbCr", CallingConvention = CallingConvention.Cdecl)]
	public unsafe static extern void FreeYCbCr(byte** yCbCrBuffer);

	[DllImport("ippJpegDecoder", EntryPoint = "YCbCr444Gray_To_BGR", CallingConvention = CallingConvention.Cdecl)]
	public unsafe static extern int YCbCr444Gray_To_BGR(byte* source, int width, int height, byte* destination);

	[DllImport("ippJpegDecoder", EntryPoint = "YCbCr444_To_BGR", CallingConvention = CallingConvention.Cdecl)]
	public unsafe static extern int YCbCr444_To_BGR(byte* source, int width, int height, byte* destination);

	[DllImport("ippJpegDecoder", EntryPoint = "YCbCr422_To_BGR", CallingConvention = CallingConvention.Cdecl)]
	public unsafe static extern int YCbCr422_To_BGR(byte* source, int width, int height, byte* destination);

	[DllImport("ippJpegDecoder", EntryPoint = "YCbCr420_To_BGR", CallingConvention = CallingConvention.Cdecl)]
	public unsafe static extern int YCbCr420_To_BGR(byte* source, int width, int height, byte* destination);

	[DllImport("ippJpegDecoder", EntryPoint = "YCbCr411_To_BGR", CallingConvention = CallingConvention.Cdecl)]
	public unsafe static extern int YCbCr411_To_BGR(byte* source, int width, int height, byte* destination);

	[DllImport("ippJpegDecoder", EntryPoint = "SwapChannels", CallingConvention = CallingConvention.Cdecl)]
	public unsafe static extern int SwapChannels(byte* source, int width, int height, int sourceStride, byte* destination, int destinationStride);

	/// <summary>
	/// Pins both arrays in one fixed statement; a null or empty array pins as a null pointer and is
	/// passed on unchecked.
	/// </summary>
	public unsafe static int ConvertYCbCr444GrayToBgr24(byte[] source, int width, int height, byte[] destination)
	{
		int result = -1;
		try
		{
			fixed (byte* sourcePtr = source, destinationPtr = destination)
			{
				result = YCbCr444Gray_To_BGR(sourcePtr, width, height, destinationPtr);
			}
		}
		catch (Exception innerException)
		{
			// A native status of -1 and a caught exception both come back as -1, so callers cannot
			// tell them apart; only the exception path is logged.
			LogHost.LogException(innerException, "Îøèáêà ïðè ïðåîáðàçîâàöèè öâåòà èç YCbCr444Gray â BGR24");
			return -1;
		}
		return result;
	}

	/// <summary>
	/// Same pin-call-log pattern as the gray wrapper above, here for full-resolution 4:4:4 input.
	/// </summary>
	public unsafe static int ConvertYCbCr444ToBgr24(byte[] source, int width, int height, byte[] destination)
	{
		int result = -1;
		try
		{
			fixed (byte* sourcePtr = source, destinationPtr = destination)
			{
				result = YCbCr444_To_BGR(sourcePtr, width, height, destinationPtr);
			}
		}
		catch (Exception innerException)
		{
			LogHost.LogException(innerException, "Îøèáêà ïðè ïðåîáðàçîâàöèè öâåòà èç YCbCr444 â BGR24");
			return -1;
		}
		return result;
	}

	/// <summary>
	/// Same pattern for 4:2:2 input; width and height are passed through as given.
	/// </summary>
	public unsafe static int ConvertYCbCr422ToBgr24(byte[] source, int width, int height, byte[] destination)
	{
		int result = -1;
		try
		{
			fixed (byte* sourcePtr = source, destinationPtr = destination)
			{
				result = YCbCr422_To_BGR(sourcePtr, width, height, destinationPtr);
			}
		}
		catch (Exception innerException)
		{
			LogHost.LogException(innerException, "Îøèáêà ïðè ïðåîáðàçîâàöèè öâåòà èç YCbCr422 â BGR24");
			return -1;
		}
		return result;
	}

	/// <summary>
	/// Same pattern for 4:2:0 input; the destination array must hold whatever the native routine
	/// writes.
	/// </summary>
	public unsafe static int ConvertYCbCr420ToBgr24(byte[] source, int width, int height, byte[] destination)
	{
		int result = -1;
		try
		{
			fixed (byte* sourcePtr = source, destinationPtr = destination)
			{
				result = YCbCr420_To_BGR(sourcePtr, width, height, destinationPtr);
			}
		}
		catch (Exception innerException)
		{
			LogHost.LogException(innerException, "Îøèáêà ïðè ïðåîáðàçîâàöèè öâåòà èç YCbCr420 â BGR24");
			return -1;
		}
		return result;
	}

	/// <summary>
	/// Same pattern for 4:1:1 input, returning the native status or -1.
	/// </summary>
	public unsafe static int ConvertYCbCr411ToBgr24(byte[] source, int width, int height, byte[] destination)
	{
		int result = -1;
		try
		{
			fixed (byte* sourcePtr = source, destinationPtr = destination)
			{
				result = YCbCr411_To_BGR(sourcePtr, width, height, destinationPtr);
			}
		}
		catch (Exception innerException)
		{
			LogHost.LogException(innerException, "Îøèáêà ïðè ïðåîáðàçîâàöèè öâåòà èç YCbCr411 â BGR24");
			return -1;
		}
		return result;
	}
}

// Stand-in for the native ippJpegDecoder library (the DllImport entries of IppJpegNative.cs), which
// is not on this machine; Mono cannot point a DllImport at managed code, so the call sites on the
// decode path name this class. Same entry points, arguments and results as the native ones, in
// managed code: the header is read by a marker scan and the picture is decoded through
// System.Drawing (libgdiplus under Mono) into BGR rows that FreeImage gives back.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using Gardalor;

public static class IppJpegDecoderLib
{
	/// <summary>
	/// Reads the SOF segment: size, components, colour, sampling of the first component against the
	/// others, coding mode and precision (the hint). 0 on success, -1 without a frame header.
	/// </summary>
	public static unsafe int DecodeFrameFormat(byte* frameData, int frameLen, int* roiWidth, int* roiHeight, int* channelsCount,
		Ipp_JPEG_COLOR* outDataFormat, Ipp_JPEG_SAMPLING* samplingFormat, Ipp_JPEG_MODE* mode, int* hint)
	{
		if (frameData == null || frameLen < 4 || frameData[0] != 0xFF || frameData[1] != 0xD8)
			return -1;
		int pos = 2;
		while (pos + 4 <= frameLen)
		{
			if (frameData[pos] != 0xFF)
				return -1;
			byte marker = frameData[pos + 1];
			int length = (frameData[pos + 2] << 8) | frameData[pos + 3];
			bool sof = marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC;
			if (sof && pos + 10 <= frameLen)
			{
				byte* s = frameData + pos + 4;
				int components = s[5];
				*hint = s[0];
				*roiHeight = (s[1] << 8) | s[2];
				*roiWidth = (s[3] << 8) | s[4];
				*channelsCount = components;
				*outDataFormat = components == 1 ? Ipp_JPEG_COLOR.JC_GRAY : components == 3 ? Ipp_JPEG_COLOR.JC_YCBCR : components == 4 ? Ipp_JPEG_COLOR.JC_CMYK : Ipp_JPEG_COLOR.JC_UNKNOWN;
				*mode = marker == 0xC0 ? Ipp_JPEG_MODE.JPEG_BASELINE : marker == 0xC2 || marker == 0xC6 ? Ipp_JPEG_MODE.JPEG_PROGRESSIVE
					: marker == 0xC3 || marker == 0xC7 ? Ipp_JPEG_MODE.JPEG_LOSSLESS : Ipp_JPEG_MODE.JPEG_EXTENDED;
				*samplingFormat = Sampling(s, components, Math.Min(frameLen - pos - 10, components * 3));
				return 0;
			}
			pos += 2 + length;
		}
		return -1;
	}

	private static unsafe Ipp_JPEG_SAMPLING Sampling(byte* s, int components, int available)
	{
		if (components == 1)
			return Ipp_JPEG_SAMPLING.JS_444;
		if (components != 3 || available < 9)
			return Ipp_JPEG_SAMPLING.JS_OTHER;
		int h = s[7] >> 4, v = s[7] & 15;
		for (int c = 1; c < 3; c++)
			if (s[7 + c * 3] != 0x11)
				return Ipp_JPEG_SAMPLING.JS_OTHER;
		if (h == 1 && v == 1) return Ipp_JPEG_SAMPLING.JS_444;
		if (h == 2 && v == 1) return Ipp_JPEG_SAMPLING.JS_422;
		if (h == 1 && v == 2) return Ipp_JPEG_SAMPLING.JS_244;
		if (h == 2 && v == 2) return Ipp_JPEG_SAMPLING.JS_411;
		return Ipp_JPEG_SAMPLING.JS_OTHER;
	}

	/// <summary>
	/// Decodes to BGR, 3 bytes a pixel, into a buffer of this side's own (lineSteps bytes a row),
	/// which the caller gives back with FreeImage. The scaled outputs are not filled. 0 on success.
	/// </summary>
	public static unsafe int DecodeFrame(byte* frameData, int frameLen, int hint, byte** imageData, int* lineSteps, int* roiWidth, int* roiHeight,
		byte** scaledData, byte* scaledQualityBuffer, double* qValues)
	{
		try
		{
			var bytes = new byte[frameLen];
			Marshal.Copy((IntPtr)frameData, bytes, 0, frameLen);
			using (var source = new Bitmap(new MemoryStream(bytes)))
			using (var bitmap = source.Clone(new Rectangle(0, 0, source.Width, source.Height), PixelFormat.Format24bppRgb))
			{
				var data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
				try
				{
					int step = bitmap.Width * 3;
					byte* image = (byte*)Marshal.AllocHGlobal(step * bitmap.Height);
					for (int y = 0; y < bitmap.Height; y++)
						Buffer.MemoryCopy((byte*)data.Scan0 + (long)y * data.Stride, image + (long)y * step, step, step);
					*imageData = image;
					*lineSteps = step;
					*roiWidth = bitmap.Width;
					*roiHeight = bitmap.Height;
				}
				finally
				{
					bitmap.UnlockBits(data);
				}
			}
			return 0;
		}
		catch (Exception)
		{
			return -1;
		}
	}

	public static unsafe void FreeImage(byte** imageData)
	{
		if (imageData == null || *imageData == null)
			return;
		Marshal.FreeHGlobal((IntPtr)(*imageData));
		*imageData = null;
	}
}

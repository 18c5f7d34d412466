// Stand-in for the native McLibav library (ffmpeg's swscale behind the DllImport entries of
// NativeColorConvertor.cs), which is not on this machine; Mono cannot point a DllImport at managed
// code, so FFmpegUnsafeImageConvertor names this class. Same entry points and results: a convertor
// is made for two sizes and pixel formats, converts packed BGR24, BGRA and GRAY8 pictures into one
// another with a bilinear resize (nearest pixel with SwsFlags.Point), and is freed. 0 on success.
using System;
using System.Runtime.InteropServices;
using Gardalor.PlatformInvoke.FFmpeg;

internal static class McLibav
{
	private sealed class Convertor
	{
		public FFmpegPixelFormat SrcFormat, DstFormat;
		public int SrcWidth, SrcHeight, DstWidth, DstHeight;
		public bool Nearest;
	}

	public static int CreateColorConvertor(ref nint converter,
		FFmpegPixelFormat srcFormat, int srcWidth, int srcHeight,
		FFmpegPixelFormat dstFormat, int dstWidth, int dstHeight, SwsFlags flags)
	{
		if (BytesPerPixel(srcFormat) == 0 || BytesPerPixel(dstFormat) == 0 || srcWidth <= 0 || srcHeight <= 0 || dstWidth <= 0 || dstHeight <= 0)
			return -1;
		var convertor = new Convertor
		{
			SrcFormat = srcFormat, SrcWidth = srcWidth, SrcHeight = srcHeight,
			DstFormat = dstFormat, DstWidth = dstWidth, DstHeight = dstHeight,
			Nearest = (flags & SwsFlags.Point) != 0
		};
		converter = GCHandle.ToIntPtr(GCHandle.Alloc(convertor));
		return 0;
	}

	/// <summary>
	/// A stride of 0 means rows packed without padding.
	/// </summary>
	public static unsafe int Convert(ref nint converter, IntPtr rawSrcImages, uint rawSrcStrides, IntPtr rawDstImages, uint rawDstStrides)
	{
		if (converter == 0 || rawSrcImages == IntPtr.Zero || rawDstImages == IntPtr.Zero)
			return -1;
		var c = (Convertor)GCHandle.FromIntPtr(converter).Target;
		int srcBpp = BytesPerPixel(c.SrcFormat), dstBpp = BytesPerPixel(c.DstFormat);
		int srcStride = rawSrcStrides != 0 ? (int)rawSrcStrides : c.SrcWidth * srcBpp;
		int dstStride = rawDstStrides != 0 ? (int)rawDstStrides : c.DstWidth * dstBpp;
		byte* src = (byte*)rawSrcImages, dst = (byte*)rawDstImages;
		var bgr = new float[3];
		for (int y = 0; y < c.DstHeight; y++)
		{
			double sy = Math.Max(0, (y + 0.5) * c.SrcHeight / c.DstHeight - 0.5);
			for (int x = 0; x < c.DstWidth; x++)
			{
				double sx = Math.Max(0, (x + 0.5) * c.SrcWidth / c.DstWidth - 0.5);
				if (c.Nearest)
				{
					sx = Math.Min(c.SrcWidth - 1, (int)(sx + 0.5));
					sy = Math.Min(c.SrcHeight - 1, (int)(sy + 0.5));
				}
				int x0 = Math.Min((int)sx, c.SrcWidth - 1), y0 = Math.Min((int)sy, c.SrcHeight - 1);
				int x1 = Math.Min(x0 + 1, c.SrcWidth - 1), y1 = Math.Min(y0 + 1, c.SrcHeight - 1);
				float fx = (float)(sx - x0), fy = (float)(sy - y0);
				for (int k = 0; k < 3; k++)
				{
					float top = Read(src + y0 * srcStride, x0, srcBpp, k) * (1 - fx) + Read(src + y0 * srcStride, x1, srcBpp, k) * fx;
					float bottom = Read(src + y1 * srcStride, x0, srcBpp, k) * (1 - fx) + Read(src + y1 * srcStride, x1, srcBpp, k) * fx;
					bgr[k] = top * (1 - fy) + bottom * fy;
				}
				byte* p = dst + y * dstStride + x * dstBpp;
				if (dstBpp == 1)
					p[0] = (byte)(0.114f * bgr[0] + 0.587f * bgr[1] + 0.299f * bgr[2] + 0.5f);
				else
				{
					p[0] = (byte)(bgr[0] + 0.5f);
					p[1] = (byte)(bgr[1] + 0.5f);
					p[2] = (byte)(bgr[2] + 0.5f);
					if (dstBpp == 4)
						p[3] = 255;
				}
			}
		}
		return 0;
	}

	public static int FreeColorConvertor(ref nint converter)
	{
		if (converter == 0)
			return -1;
		GCHandle.FromIntPtr(converter).Free();
		converter = 0;
		return 0;
	}

	/// <summary>
	/// Channel k (0 blue, 1 green, 2 red) of pixel x of a row; a gray pixel gives its one value.
	/// </summary>
	private static unsafe float Read(byte* row, int x, int bpp, int k)
	{
		return bpp == 1 ? row[x] : row[x * bpp + k];
	}

	private static int BytesPerPixel(FFmpegPixelFormat format)
	{
		switch (format)
		{
			case FFmpegPixelFormat.AvPixFmtGray8: return 1;
			case FFmpegPixelFormat.AvPixFmtBgr24: return 3;
			case FFmpegPixelFormat.AvPixFmtBgra: return 4;
			default: return 0;
		}
	}
}

/// <summary>
/// Provides a set of static methods for conversion of colors between different color spaces
/// </summary>
public static class BgrToYuvConverter
{
	/// <summary>
	/// Converts BGR into YUV with 4:4:4 subsampling
	/// </summary>
	public static byte[] BgrToYuv444(byte[] bgr, int width, int height)
	{
		// Planar output: Y, then U, then V planes, each width*height bytes.
		var yuv = new byte[width * height * 3];
		BgrToYuv444(bgr, width, height, ref yuv);
		return yuv;
	}

	/// <summary>
	/// Converts BGR into YUV with 4:4:4 subsampling
	/// </summary>
	public static void BgrToYuv444(byte[] bgr, int width, int height, ref byte[] yuv)
	{
		var bufferLen = width * height * 3;
		if (yuv == null || yuv.Length != bufferLen)
			yuv = new byte[bufferLen];
		WriteYuvPlanes(bgr, width, height, yuv);
	}

	/// <summary>
	/// Converts BGR into YUV with 4:4:4 subsampling
	/// </summary>
	public static void WriteYuvPlanes(byte[] bgr, int width, int height, byte[] yuv)
	{
		// U plane starts at width*height, V plane at twice that.
		var uOffset = width * height;
		var vOffset = uOffset * 2;

		int yuvPos = 0, bgrPos = 0;
		const int colorDepth = 24, bytesPerPixel = 3;
		// Source rows may be padded to the buffer factory's 24-bit stride, while output planes are
		// tightly packed.
		var bufferStride = ChartRenderer.GetStride(width, colorDepth);

		// convert every pixel
		for (var j = 0; j < height; j++)
		{
			for (var i = 0; i < width; i++)
			{
				// BGR formula             
				// Y =      0.299R + 0.587G + 0.114B
				// Cb = -0.1687R - 0.3313G + 0.500B + 128
				// Cr = 0.5000R - 0.4187G - 0.0813B + 128

				var y = 0.299 * bgr[bgrPos + 2] + 0.587 * bgr[bgrPos + 1] + 0.114 * bgr[bgrPos + 0];
				if (y > 255)
					y = 255;
				if (y < 0)
					y = 0;
				// Casting to byte truncates rather than rounds.
				yuv[yuvPos] = (byte) y;

				// the order of summand is very important due to prevent the clipping 
				// while silky background is present
				var v = -0.1687 * bgr[bgrPos + 2] - 0.3313 * bgr[bgrPos + 1] + 0.5 * bgr[bgrPos + 0] + 128;
				if (v > 255)
					v = 255;
				if (v < 0)
					v = 0;
				yuv[yuvPos + uOffset] = (byte)v;

				var u = 0.5 * bgr[bgrPos + 2] - 0.4187 * bgr[bgrPos + 1] - 0.0813 * bgr[bgrPos + 0] + 128;
				if (u > 255)
					u = 255;
				if (u < 0)
					u = 0;
				yuv[yuvPos + vOffset] = (byte)u;


				yuvPos++;
				bgrPos += bytesPerPixel;
			}

			// Jumps to the next source row start, skipping any row padding beyond width*3.
			bgrPos = bufferStride*(j + 1);
		}
	}
}

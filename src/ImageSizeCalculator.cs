using System.Windows;

public static class ImageSizeCalculator
{
	/// <summary>
	/// Get watermark size
	/// </summary>
	/// <param name="watermarkSize">watermark image resolution</param>
	/// <param name="imageSize">resolution of image to which watermark will be added</param>
	public static Size CalculateWatermarkSize(Size watermarkSize, Size imageSize)
	{
		double maxWidth = imageSize.Width * 0.2;
		double maxHeight = imageSize.Height * 0.2;
		// A zero watermark height gives an infinite or NaN ratio. NaN falls into the height-bound
		// branch, and that branch divides by the height again.
		double aspectRatio = watermarkSize.Width / watermarkSize.Height;

		Size result = new Size();

		// Wide images are bounded by 20% of the frame width, others by 20% of the frame height,
		// keeping the watermark's proportions. Example: a 200x100 watermark on a 1920x1080 frame
		// becomes 384x192.
		if (aspectRatio > 1)
		{
			result.Width = maxWidth;
			result.Height = maxWidth * watermarkSize.Height / watermarkSize.Width;
		}
		else
		{
			result.Height = maxHeight;
			result.Width = watermarkSize.Width * maxHeight / watermarkSize.Height;
		}

		return result;
	}
}

/*
 * Checks whether a bitmap's JPEG encoding is larger than 1,024,000 bytes. If so, it scales the
 * bitmap down using an estimated size rather than by re-encoding. The estimate assumes 1.111111
 * bytes per pixel, and the result keeps the source's aspect ratio.
 */
using System;
using System.Drawing;
using System.IO;
using System.Drawing.Imaging;

public static class ImageResizer
{
    private const int MaxJpegSizeBytes = 1024000;

    public static bool ExceedsJpegSizeLimit(Bitmap bitmap)
    {
        using var stream = new MemoryStream();
        bitmap.Save(stream, ImageFormat.Jpeg);
        return stream.Length > MaxJpegSizeBytes;
    }

    public static Bitmap ResizeToJpegLimit(Bitmap bitmap)
    {
        var estimatedSize = EstimateJpegSize(bitmap.Size);

        // Scaling both sides by the square root scales the pixel count by the size ratio. For a
        // 2000x1500 bitmap the estimate is about 3,333,333 bytes, the ratio is about 0.3072 and
        // the scale is about 0.5543, which gives a 1108x831 target.
        var scale = Math.Sqrt((float)MaxJpegSizeBytes / estimatedSize);
        var width = (int)Math.Truncate(bitmap.Width * scale);
        var height = (int)Math.Truncate(bitmap.Height * scale);

        var targetSize = new Size(width, height);
        var fittedSize = FitToOrientation(bitmap.Size, targetSize);

        return new Bitmap(bitmap, fittedSize);
    }

    private static Size FitToOrientation(Size source, Size target) => FitToAspectRatio(target, source);

    private static Size FitToAspectRatio(Size bounds, Size aspect)
    {
        // Integer math: the width is fitted first, and if the derived height exceeds the bounds,
        // the height is fitted instead.
        var height = bounds.Width * aspect.Height / aspect.Width;
        return height >= 0 && height <= bounds.Height
            ? new Size(bounds.Width, height)
            : new Size(bounds.Height * aspect.Width / aspect.Height, bounds.Height);
    }

    private static int EstimateJpegSize(Size size)
    {
        var bytesPerPixel = 1.111111f;
        return Convert.ToInt32(size.Width * bytesPerPixel * size.Height);
    }
}

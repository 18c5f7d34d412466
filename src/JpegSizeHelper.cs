/*
 * Checks whether a bitmap saved as JPEG exceeds 1,024,000 bytes. It also scales a bitmap so that
 * an estimate of 1.111111 bytes per pixel fits that budget, keeping the aspect ratio.
 */
using System;
using System.IO;

using System.Drawing;

public static class JpegSizeHelper
{
    private const int MaxBitmapSize = 1024000;

    public static bool IsJpegLargerThanLimit(Bitmap bitmap)
    {
        using (var ms = new MemoryStream())
        {
            bitmap.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);
            return ms.Length > MaxBitmapSize;
        }
    }

    /// <summary>
    /// For example, 2000 x 1500 is estimated at about 3,333,333 bytes. The ratio 0.3072 has a
    /// square root of about 0.5543, giving 1108 x 831. CalculateResizeSides keeps that, since 1108
    /// * 1500 / 2000 = 831 fits the height.
    /// </summary>
    public static Bitmap ResizeToJpegLimit(Bitmap bitmap)
    {
        var sizeInPixels = GetBitmapSize(bitmap.Size);
        // Вычисляем стороны картинки, умножив на ту часть, которая составит минимальный размер
        var bytesPerPixel = 1024000F / sizeInPixels;
        var sqrPerPixel = Math.Sqrt(bytesPerPixel);
        var width = (int)Math.Truncate(bitmap.Width * sqrPerPixel);
        var height = (int)Math.Truncate(bitmap.Height * sqrPerPixel);
        var newSize = new Size(width, height);
        var newSides = CalculateResizeRatio(bitmap.Size, newSize);
        return new Bitmap(bitmap, newSides);
    }

    static Size CalculateResizeRatio(Size origSize, Size maxSize)
    {
        return CalculateResizeSides(maxSize, origSize);
    }

    /// <summary>
    /// Uses integer division. The width is kept unless the derived height exceeds maxSize.Height,
    /// in which case the height is kept instead.
    /// </summary>
    static Size CalculateResizeSides(Size maxSize, Size origSize)
    {
        var newSide = (maxSize.Width * origSize.Height) / origSize.Width;
        return (newSide >= 0 && newSide <= maxSize.Height)
            ? new Size(maxSize.Width, newSide)
            : new Size(((maxSize.Height * origSize.Width) / origSize.Height), maxSize.Height);
    }

    static int GetBitmapSize(Size size)
    {
        const float bytesPerPixel = 1.111111F;
        return Convert.ToInt32((size.Width * bytesPerPixel) * size.Height);
    }
}

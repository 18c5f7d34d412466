using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

/// <summary>
/// Raw pixel buffer helpers: row strides (rows padded to 4 bytes) and turning a raw
/// 24- or 32-bit buffer into a bitmap.
/// </summary>
public static class ChartRenderer
{
    public static int GetStride(int width, int bitsPerPixel)
    {
        return (width * bitsPerPixel + 31) / 32 * 4;
    }

    public static int GetPixelWidth(int stride, int bitsPerPixel)
    {
        return stride * 8 / bitsPerPixel;
    }

    /// <summary>
    /// The buffer holds height rows of GetStride(width, bpp) bytes; bpp is 32 when the buffer is
    /// large enough for it, else 24.
    /// </summary>
    public static Image GetPictureFromByteArray(int width, int height, byte[] bytes)
    {
        if (bytes == null)
            throw new ArgumentNullException(nameof(bytes));

        var bitsPerPixel = bytes.Length >= GetStride(width, 32) * height ? 32 : 24;
        var sourceStride = GetStride(width, bitsPerPixel);
        if (bytes.Length < sourceStride * height)
            throw new ArgumentException("The buffer is smaller than the image size", nameof(bytes));

        var format = bitsPerPixel == 32 ? PixelFormat.Format32bppRgb : PixelFormat.Format24bppRgb;
        var bitmap = new Bitmap(width, height, format);
        var data = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, format);
        try {
            var rowLength = Math.Min(sourceStride, Math.Abs(data.Stride));
            for (var y = 0; y < height; y++) {
                Marshal.Copy(bytes, y * sourceStride, data.Scan0 + y * data.Stride, rowLength);
            }
        } finally {
            bitmap.UnlockBits(data);
        }

        return bitmap;
    }

    /// <summary>
    /// An empty buffer of height rows of GetStride(width, bitsPerPixel) bytes, for a converter to
    /// fill (Data and Stride).
    /// </summary>
    public static Gardalor.ImageData CreateBuffer(int width, int height, int bitsPerPixel)
    {
        return new Gardalor.ImageData(width, height, DateTime.Now, bitsPerPixel, GetStride(width, bitsPerPixel));
    }
}

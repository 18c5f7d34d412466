/*
 * Builds a bitmap from raw pixel bytes, with stride giving bytes per row.
 */
using System.Drawing;

public interface IBitmapFactory
{
    Bitmap CreateBitmap(int width, int height, byte[] data, int stride);
}

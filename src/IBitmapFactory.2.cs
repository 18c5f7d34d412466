/*
 * Creates a System.Drawing Bitmap from raw pixel bytes, width, height and row stride.
 */
using System.Drawing;

public interface IBitmapFactory
{
    Bitmap CreateBitmap(int width, int height, byte[] data, int stride);
}

/*
 * Builds a Bitmap of given width and height from a byte array, with a drag point size parameter.
 */
using System.Drawing;

public interface IBitmapFactory
{
    Bitmap CreateBitmap(int width, int height, byte[] bmp, int dragPointSize);
}

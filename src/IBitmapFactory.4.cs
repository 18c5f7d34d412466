/*
 * Builds a System.Drawing Bitmap from a raw byte buffer plus its width, height and row stride.
 */
using System.Drawing;

public interface IBitmapFactory
{
    Bitmap CreateBitmap( int width, int height, byte[] data, int stride );
}

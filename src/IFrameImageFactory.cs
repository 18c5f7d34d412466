/*
 * Factory contract building a System.Drawing Bitmap from a width, a height, raw bytes and a
 * stride.
 */
using System.Drawing;

public interface IFrameImageFactory
{
    Bitmap CreateBitmap(int width, int height, byte[] data, int stride);
}

/*
 * Contract that builds a Bitmap from a raw byte buffer, given width, height and row stride.
 */
using System.Drawing;

public interface IBitmapRenderer
{
	Bitmap RenderBitmap(int width, int height, byte[] data, int stride);
}

namespace Gardalor.Media.Vfw.Image
{
    /// <summary>
    /// Converts a decoded BGR(A) image, bytesPerPixel bytes a pixel (3 or 4), into the pixel format
    /// an analyst asks for. Rows are read with the source stride and written with the destination
    /// stride; the destination buffer must hold height rows.
    /// </summary>
    public static class PixelConverter
    {
        /// <summary>
        /// Drops the alpha byte: each pixel becomes three bytes in the source's B, G, R order (the
        /// memory order of a 24-bit RGB bitmap).
        /// </summary>
        public static void ConvertBGRAToRgb24(byte[] source, byte[] destination, int width, int height,
            int bytesPerPixel, int sourceStride, int destinationStride)
        {
            for (int y = 0; y < height; y++)
            {
                int src = y * sourceStride;
                int dst = y * destinationStride;
                for (int x = 0; x < width; x++)
                {
                    destination[dst] = source[src];
                    destination[dst + 1] = source[src + 1];
                    destination[dst + 2] = source[src + 2];
                    src += bytesPerPixel;
                    dst += 3;
                }
            }
        }

        /// <summary>
        /// One luma byte a pixel (Y800), Y = 0.299 R + 0.587 G + 0.114 B in fixed point.
        /// </summary>
        public static void Convert8BGRAToY800(byte[] source, byte[] destination, int width, int height,
            int bytesPerPixel, int sourceStride, int destinationStride)
        {
            for (int y = 0; y < height; y++)
            {
                int src = y * sourceStride;
                int dst = y * destinationStride;
                for (int x = 0; x < width; x++)
                {
                    int blue = source[src];
                    int green = source[src + 1];
                    int red = source[src + 2];
                    destination[dst + x] = (byte)((77 * red + 150 * green + 29 * blue + 128) >> 8);
                    src += bytesPerPixel;
                }
            }
        }
    }
}

using System;
using System.Drawing;

namespace Gardalor
{
    /// <summary>
    /// A decoded image handed to the analysts: Data holds Size.Height rows of Stride bytes,
    /// BitsPerPixel bits a pixel.
    /// </summary>
    public class ImageData
    {
        public ImageData()
        {
        }

        /// <summary>
        /// Allocates the rows; a stride of 0 means rows packed without padding.
        /// </summary>
        public ImageData(int width, int height, DateTime timestamp, int bitsPerPixel, int stride)
            : this(width, height, null, timestamp, bitsPerPixel, stride == 0 ? (width * bitsPerPixel + 7) / 8 : stride)
        {
            Data = new byte[Stride * height];
        }

        public ImageData(int width, int height, byte[] data, DateTime timestamp, int bitsPerPixel, int stride)
        {
            Size = new Size(width, height);
            Data = data;
            Timestamp = timestamp;
            BitsPerPixel = bitsPerPixel;
            Stride = stride;
        }

        public Size Size { get; set; }

        public int Width => Size.Width;

        public int Height => Size.Height;

        public byte[] Data { get; set; }

        public DateTime Timestamp { get; set; }

        public int BitsPerPixel { get; set; }

        public int Stride { get; set; }

        public RealTimeFrameProviding.FrameId FrameId { get; set; }
    }
}

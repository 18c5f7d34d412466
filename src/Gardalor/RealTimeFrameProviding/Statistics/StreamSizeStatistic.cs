using System;

namespace Gardalor.RealTimeFrameProviding.Statistics
{
    /// <summary>
    /// The picture size of a stream as last seen; the default (0 x 0) means not known yet. Two
    /// sizes are equal when both sides are.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public struct StreamSizeStatistic
    {
        public StreamSizeStatistic(int width, int height)
            : this()
        {
            Width = width;
            Height = height;
        }

        public int Width { get; private set; }

        public int Height { get; private set; }

        public bool IsKnown
        {
            get { return Width > 0 && Height > 0; }
        }
    }
}

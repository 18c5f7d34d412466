using System;
using System.Windows;

namespace Gardalor.Analysis
{
    /// <summary>
    /// One moving object of a motion map: the coordinates of its pixels (motionX[i], motionY[i]) on
    /// a map of MapWidth x MapHeight, with its bounds. A detector or analyst may attach a
    /// description and an info text to it.
    /// </summary>
    public class MotionObject
    {
        public readonly Guid id = Guid.NewGuid();

        public short[] motionX;

        public short[] motionY;

        public readonly short MapWidth;

        public readonly short MapHeight;

        public object ObjectDescription;

        public string Info;

        public MotionObject(short[] motionX, short[] motionY, short mapWidth, short mapHeight)
        {
            this.motionX = motionX;
            this.motionY = motionY;
            MapWidth = mapWidth;
            MapHeight = mapHeight;
            UpdateBounds();
        }

        public int ObjectPixelsCount
        {
            get { return motionX.Length; }
        }

        public int MinX { get; private set; }

        public int MaxX { get; private set; }

        public int MinY { get; private set; }

        public int MaxY { get; private set; }

        public int ObjectWidth
        {
            get { return ObjectPixelsCount == 0 ? 0 : MaxX - MinX + 1; }
        }

        public int ObjectHeight
        {
            get { return ObjectPixelsCount == 0 ? 0 : MaxY - MinY + 1; }
        }

        /// <summary>
        /// Takes the pixels of another object into this one, e.g. when two touching objects merge.
        /// </summary>
        public void AddMotionPixels(short[] x, short[] y)
        {
            short[] newX = new short[motionX.Length + x.Length];
            short[] newY = new short[motionY.Length + y.Length];
            Array.Copy(motionX, newX, motionX.Length);
            Array.Copy(x, 0, newX, motionX.Length, x.Length);
            Array.Copy(motionY, newY, motionY.Length);
            Array.Copy(y, 0, newY, motionY.Length, y.Length);
            motionX = newX;
            motionY = newY;
            UpdateBounds();
        }

        /// <summary>
        /// The bounding rectangle in map pixels.
        /// </summary>
        public Rect GetRect()
        {
            if (ObjectPixelsCount == 0)
                return Rect.Empty;
            return new Rect(MinX, MinY, ObjectWidth, ObjectHeight);
        }

        /// <summary>
        /// The bounding rectangle as fractions of the map, e.g. 32 pixels on a 640-pixel-wide map
        /// give a width of 0.05.
        /// </summary>
        public Rect GetRelativeResponse()
        {
            if (ObjectPixelsCount == 0 || MapWidth == 0 || MapHeight == 0)
                return Rect.Empty;
            return new Rect((double)MinX / MapWidth, (double)MinY / MapHeight,
                (double)ObjectWidth / MapWidth, (double)ObjectHeight / MapHeight);
        }

        private void UpdateBounds()
        {
            int minX = int.MaxValue, maxX = int.MinValue, minY = int.MaxValue, maxY = int.MinValue;
            for (int i = 0; i < motionX.Length; i++)
            {
                minX = Math.Min(minX, motionX[i]);
                maxX = Math.Max(maxX, motionX[i]);
                minY = Math.Min(minY, motionY[i]);
                maxY = Math.Max(maxY, motionY[i]);
            }
            MinX = minX;
            MaxX = maxX;
            MinY = minY;
            MaxY = maxY;
        }
    }
}

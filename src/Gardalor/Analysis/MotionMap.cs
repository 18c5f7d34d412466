using System;
using System.Collections.Generic;

namespace Gardalor.Analysis
{
    /// <summary>
    /// Motion found in one frame: a map indexed [row, column] whose cells hold the 1-based number of
    /// the motion object covering them (0 for no motion), the objects themselves and, when the
    /// detector draws them, a colour map of the moving areas.
    /// </summary>
    public class MotionMap
    {
        public short[,] motionObjectMap;

        public List<MotionObject> motionObjects;

        public byte[] ColorMap;

        public MotionMapSource Source;

        public MotionMap(short[,] motionObjectMap, List<MotionObject> motionObjects)
        {
            this.motionObjectMap = motionObjectMap;
            this.motionObjects = motionObjects;
        }

        /// <summary>
        /// Copies the map, the object list and the colour map, so the copy stays as it is when the
        /// detector goes on with the next frame; the objects themselves are shared.
        /// </summary>
        public MotionMap(MotionMap source)
        {
            motionObjectMap = (short[,])source.motionObjectMap.Clone();
            motionObjects = new List<MotionObject>(source.motionObjects);
            ColorMap = source.ColorMap == null ? null : (byte[])source.ColorMap.Clone();
            Source = source.Source;
        }

        public int Width
        {
            get { return motionObjectMap.GetLength(1); }
        }

        public int Height
        {
            get { return motionObjectMap.GetLength(0); }
        }

        public int MotionObjectsCount
        {
            get { return motionObjects.Count; }
        }

        public bool MotionExists
        {
            get { return motionObjects.Count > 0; }
        }
    }
}

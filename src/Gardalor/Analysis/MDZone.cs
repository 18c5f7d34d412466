using System;
using GUISDK;

namespace Gardalor.Analysis
{
    /// <summary>
    /// A zone of motion detection: its map over the frame (non-zero cells are watched), the noise
    /// level, and the smallest object, as fractions of the frame, that counts as motion.
    /// </summary>
    [Serializable]
    public class MDZone : ZoneBase
    {
        private const int FullFrameMapWidth = 40;
        private const int FullFrameMapHeight = 30;

        public MDZone(byte[,] map, float noiseLevel, float minObjWidth, float minObjHeight, Guid zoneId)
            : base(map)
        {
            Map = map;
            NoiseLevel = noiseLevel;
            MinObjWidth = minObjWidth;
            MinObjHeight = minObjHeight;
            ZoneId = zoneId;
        }

        /// <summary>
        /// A zone that watches the whole frame.
        /// </summary>
        public static MDZone CreateFullFrame(float noiseLevel, float minObjWidth, float minObjHeight)
        {
            var map = new byte[FullFrameMapHeight, FullFrameMapWidth];
            for (int row = 0; row < FullFrameMapHeight; row++)
                for (int column = 0; column < FullFrameMapWidth; column++)
                    map[row, column] = 1;
            return new MDZone(map, noiseLevel, minObjWidth, minObjHeight, Guid.Empty);
        }

        public Guid ZoneId { get; set; }

        public float NoiseLevel { get; set; }

        public float MinObjWidth { get; set; }

        public float MinObjHeight { get; set; }

        public int MapWidth
        {
            get { return Map.GetLength(1); }
        }

        public int MapHeight
        {
            get { return Map.GetLength(0); }
        }
    }
}

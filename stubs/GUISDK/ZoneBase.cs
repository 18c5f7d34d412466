// Stand-in for GUISDK, the maker's zone-drawing library, which no registry serves. It holds
// ZoneBase, the base of the named detection zones: a coarse byte map drawn over the frame
// (non-zero cells belong to the zone) that InitPixelMap scales to the frame's pixels. Written from
// its callers: Gardalor/Analysis/ActivityMonitoring/MonitoringZone.cs and
// Gardalor/Config/Extender.cs (MDZoneDef.CreateFromZoneBase).
using System;

namespace GUISDK
{
    [Serializable]
    public class ZoneBase
    {
        /// <summary>
        /// The zone map scaled to the frame: rows are frame lines, columns are pixels.
        /// </summary>
        protected byte[,] pixelMap;

        public ZoneBase()
            // A zone with no map drawn covers the whole frame.
            : this(new byte[,] { { 1 } })
        {
        }

        public ZoneBase(byte[,] map)
        {
            if (map == null)
                throw new ArgumentNullException(nameof(map));

            Id = Guid.NewGuid();
            Map = map;
        }

        public Guid Id { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// The zone as drawn, [row, column]; any non-zero cell belongs to the zone.
        /// </summary>
        public byte[,] Map { get; set; }

        /// <summary>
        /// Scales Map to a width x height pixel map, each pixel taking the value of the map cell
        /// it falls in.
        /// </summary>
        public void InitPixelMap(int width, int height)
        {
            int mapHeight = Map.GetLength(0);
            int mapWidth = Map.GetLength(1);
            pixelMap = new byte[height, width];
            if (mapHeight == 0 || mapWidth == 0)
                return;

            for (int row = 0; row < height; row++)
            {
                int mapRow = (int)((long)row * mapHeight / height);
                for (int column = 0; column < width; column++)
                {
                    pixelMap[row, column] = Map[mapRow, (int)((long)column * mapWidth / width)];
                }
            }
        }
    }
}

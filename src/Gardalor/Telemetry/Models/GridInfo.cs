/*
 * Pairs a grid type with the number of views that use it; ViewsInfo creates one for each distinct
 * grid type it counts.
 */
using System;
using Gardalor.Config;

namespace Gardalor.Telemetry.Models
{
    [Serializable]
    [GardalorSerializable]
    internal class GridInfo
    {
        public GridTypes GridType { get; set; }
        public int GridsCountWithThisType { get; set; }
 
        public GridInfo(GridTypes gridType, int count)
        {
            GridType = gridType;
            GridsCountWithThisType = count;
        }
    }
}

using System;

namespace Gardalor.Gis.Primitives.Serializable
{
    /// <summary>
    /// The GIS part of the common configuration: the world plan with its locations and camera objects.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class GisConfig
    {
        public GisPlan GisPlan { get; set; }
    }
}

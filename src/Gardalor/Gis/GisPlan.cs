/*
 * Top-level plan whose children are overlays; it renames itself WorldContainer after the base
 * constructor has set an empty name.
 */
using System;

namespace Gardalor.Gis
{
    [Serializable]
    [GardalorSerializable]
    public sealed class GisPlan : BasePlan<GisOverlay>
    {
        public GisPlan()
        {
            Name = "WorldContainer";
        }
    }
}

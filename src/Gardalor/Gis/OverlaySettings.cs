/*
 * Zoom and world position for one overlay. Until they are set, both hold their defaults: zero zoom
 * and a point at zero latitude and longitude.
 */
using System;

namespace Gardalor.Gis
{
    [Serializable]
    [GardalorSerializable]
    public sealed class OverlaySettings
    {
        private double _zoom;
        private WorldPoint _worldPosition;

        public double Zoom
        {
            get => _zoom;
            set => _zoom = value;
        }

        public WorldPoint WorldPosition
        {
            get => _worldPosition;
            set => _worldPosition = value;
        }
    }
}

/*
 * Serializable latitude and longitude pair. Because it is a struct, it is copied on assignment, so
 * assigning WorldPosition.Latitude through a property won't compile; assign a whole new point
 * instead.
 */
using System;

namespace Gardalor.Gis
{
    [Serializable]
    [GardalorSerializable]
    public struct WorldPoint
    {
        private double _latitude;
        private double _longtitude;

        public double Latitude
        {
            get => _latitude;
            set => _latitude = value;
        }

        public double Longtitude
        {
            get => _longtitude;
            set => _longtitude = value;
        }

        public WorldPoint(double latitude, double longtitude) : this()
        {
            Latitude = latitude;
            Longtitude = longtitude;
        }
    }
}

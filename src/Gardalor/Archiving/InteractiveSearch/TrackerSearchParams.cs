/*
 * Holds two points and a moving direction for a tracker search; the copy constructor copies every
 * field, so a copy shares nothing with its source.
 */
using System;

namespace Gardalor.Archiving.InteractiveSearch
{
    [Serializable]
    [GardalorSerializable]
    public class TrackerSearchParams
    {
        public double Point1X;
        public double Point1Y;
        public double Point2X;
        public double Point2Y;
        public MovingDirection Direction;
        /// <summary>
        /// Coordinates are stored as given, with no ordering or range check.
        /// </summary>
        public TrackerSearchParams(double x1, double y1, double x2, double y2, MovingDirection direction)
        {
            Point1X = x1;
            Point1Y = y1;
            Point2X = x2;
            Point2Y = y2;
            Direction = direction;
        }
        public TrackerSearchParams(TrackerSearchParams par)
        {
            Point1X = par.Point1X;
            Point1Y = par.Point1Y;
            Point2X = par.Point2X;
            Point2Y = par.Point2Y;
            Direction = par.Direction;
        }
    }
}

/*
 * A timestamped point on a plan for a given channel, built on the shared plan-element fields;
 * Clone returns an independent copy including angle and size.
 */
using System;
using System.Windows;

namespace Gardalor.Config
{
    public class PlanTrajectoryPoint : PlansElement, ICloneable
    {
        private Guid _planId;
        private Guid _channelId;
        private DateTime _time;

        public Guid PlanId
        {
            get { return _planId; }
            set { _planId = value; }
        }

        public Guid ChannelId
        {
            get { return _channelId; }
            set { _channelId = value; }
        }

        public DateTime Time
        {
            get { return _time; }
            set { _time = value; }
        }

        public PlanTrajectoryPoint(double x, double y, int id, Guid planId, Guid channelId, DateTime time)
        {
            // Coordinates are truncated toward zero, so 12.9 becomes 12 and -0.5 becomes 0.
            abscissa = (int)x;
            ordinata = (int)y;

            this.id = id;

            PlanId = planId;
            ChannelId = channelId;
            Time = time;
        }

        public object Clone()
        {
            // Angle, width and height are set after construction because the constructor does not
            // take them.
            return new PlanTrajectoryPoint(abscissa, ordinata, id, PlanId, ChannelId, Time)
            {
                angle = angle,
                width = width,
                height = height
            };
        }
    }
}

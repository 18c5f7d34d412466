using System;

namespace Gardalor.Config
{
    [Serializable]
    [GardalorSerializable]
    public class PlansLinkedPlan : PlansElement, ICloneable
    {
        public int id2;
        public Guid target_plan;
        public double distance;

        /// <summary>
        /// Coordinates are truncated to int. Unlike PlansCoordLink, width and height are left at 0.
        /// </summary>
        public PlansLinkedPlan(double x, double y, int first_id, Guid p, int second_id, double d)
        {
            abscissa = (int) x;
            ordinata = (int) y;
            target_plan = p;
            id = first_id;
            id2 = second_id;
            distance = d;
        }

        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}

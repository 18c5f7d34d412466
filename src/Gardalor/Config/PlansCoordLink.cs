/*
 * A plan marker that points to another plan: target_plan names that plan, id2 holds the second
 * link id given by the caller, and distance is stored alongside.
 */
using System;

namespace Gardalor.Config
{
    [Serializable]
    [GardalorSerializable]
    public class PlansCoordLink : PlansElement, ICloneable
    {
        public int id2;
        public Guid target_plan;
        public double distance;

        public PlansCoordLink(double x, double y, int first_id, Guid plan, int second_id, double dist)
        {
            abscissa = (int) x;
            ordinata = (int) y;
            target_plan = plan;
            width = 50;
            height = 20;
            id = first_id;
            id2 = second_id;
            distance = dist;
        }

        public object Clone()
        {
            // The clone is rebuilt through the constructor, so width and height return to 50 and
            // 20 and angle to 0 instead of copying the source's.
            return new PlansCoordLink(abscissa, ordinata, id, target_plan, id2, distance);
        }
    }
}

/*
 * A plan element naming a target plan, a second id and a distance; the constructor leaves width,
 * height and angle at 0.
 */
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

        public PlansLinkedPlan(double x, double y, int first_id, Guid plan, int second_id, double dist)
        {
            abscissa = (int) x;
            ordinata = (int) y;
            target_plan = plan;
            id = first_id;
            id2 = second_id;
            distance = dist;
        }

        public object Clone()
        {
            // A shallow copy is enough because every field is a value type.
            return MemberwiseClone();
        }
    }
}

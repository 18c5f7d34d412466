/*
 * Common id, position, rotation and size fields shared by the elements placed on a plan.
 */
using System;

namespace Gardalor.Config
{
    [Serializable]
    [GardalorSerializable]
    public abstract class PlansElement
    {
        public int id;
        public int abscissa;
        public int ordinata;
        public double angle;
        public double width;
        public double height;
    }
}

/*
 * Relay output marker on a plan that adds only an output number to the shared user-control fields;
 * Clone copies position, size, angle, name and output.
 */
using System;

namespace Gardalor.Config
{
    [Serializable]
    [GardalorSerializable]
    public class PlansCameraRelay : PlansUserControl
    {
        /// <summary>
        /// Unlike the sensor's InputNumber, setting this raises no PropertyChanged.
        /// </summary>
        public int OutputNumber { get; set; }

        public PlansCameraRelay(double x, double y, int id, Guid planId, Guid channelId, string name,
            int outputNumber) : base(x, y, id, planId, channelId, name)
        {
            OutputNumber = outputNumber;
        }

        public override object Clone()
        {
            return new PlansCameraRelay(abscissa, ordinata, id, PlanId, ChannelId, Name,
                OutputNumber)
            {
                angle = angle,
                width = width,
                height = height
            };
        }
    }
}

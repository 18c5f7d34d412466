/*
 * Sensor input marker on a plan that adds an input number to the shared user-control fields and
 * reports changes to it through PropertyChanged.
 */
using System;

namespace Gardalor.Config
{
    [Serializable]
    [GardalorSerializable]
    public class PlansCameraSensor : PlansUserControl
    {
        int _inputNumber;

        public int InputNumber
        {
            get { return _inputNumber; }
            set
            {
                _inputNumber = value;
                OnPropertyChanged("InputNumber");
            }
        }

        public PlansCameraSensor(double x, double y, int id, Guid planId, Guid channelId, string name,
            int inputNumber) : base(x, y, id, planId, channelId, name)
        {
            // Goes through the setter, but no handler can be attached yet, so the notification
            // does nothing.
            InputNumber = inputNumber;
        }

        public override object Clone()
        {
            // Angle and size are copied after construction because the constructor leaves them at
            // 0.
            return new PlansCameraSensor(abscissa, ordinata, id, PlanId, ChannelId, Name, InputNumber)
            {
                angle = angle,
                width = width,
                height = height
            };
        }
    }
}

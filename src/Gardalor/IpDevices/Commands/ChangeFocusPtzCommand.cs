using System;

namespace Gardalor.IpDevices.Commands
{
    /// <summary>
    /// Change chanel focus
    /// </summary>
	[Serializable]
	[GardalorSerializable]
    public class ChangeFocusPtzCommand : PtzCommand
    {
        /// <summary>
        /// Positive steps increase focus and negative steps decrease it; the value cannot change
        /// after construction.
        /// </summary>
        private readonly int focusStep;

       /// <summary>
       /// change focus
       /// </summary>
       /// <param name="focusStep"></param>
        public ChangeFocusPtzCommand(int focusStep)
        {
            this.focusStep = focusStep;
        }

        /// <summary>
        /// Значение, на которое необходимо сдвинуть фокус. Положительные числа - увеличить фокус, отрицательные - уменьшить.
        /// </summary>
        public int FocusStep
        {
            get { return focusStep; }
        }
    }
}

using System;

namespace Gardalor.IpDevices.Commands
{
    /// <summary>
    /// Go to preset ptz command
    /// </summary>
	[Serializable]
	[GardalorSerializable]
    public class GoToPresetPtzCommand : PtzCommand
    {
        /// <summary>
        /// Preset numbers start at 1, so the first preset is 1, not 0.
        /// </summary>
        private readonly int presetIndex;

        /// <summary>
        /// Перемещение ptz 
        /// </summary>
        /// <param name="presetIndex"></param>
        public GoToPresetPtzCommand(int presetIndex)
        {
            this.presetIndex = presetIndex;
        }

        /// <summary>
        /// Номер присета, начиная с 1
        /// </summary>
        public int PresetIndex
        {
            get { return presetIndex; }
        }
    }
}

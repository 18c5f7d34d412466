using System;
using Gardalor.IpDevices.IO;

namespace Gardalor.IpDevices.Commands
{
    /// <summary>
    /// Set pulses command on port
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class SetDigitalPulsesCommand : DigitalOutputsCommand
    {
        /// <summary>
        /// Default creator
        /// </summary>
        /// <param name="portId"></param>
        /// <param name="pulses"></param>
        public SetDigitalPulsesCommand(int portId, DigitalImpulse[] pulses)
        {
            // A pulse array of length 0 asks for the default pulse settings.
            PortId = portId;
            Pulses = pulses;
        }

        /// <summary>
        /// Номер выхода, значение которого необходимо установить
        /// </summary>
        public int PortId { get; set; }

        /// <summary>
        /// Последовательность импульсов, которые необходимо установить.
        /// Если длинна равна 0, то устанавливаются значения по умолчанию
        /// </summary>
        public DigitalImpulse[] Pulses { get; set; }
    }
}

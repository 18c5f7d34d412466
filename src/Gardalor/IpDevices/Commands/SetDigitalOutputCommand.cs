using System;

namespace Gardalor.IpDevices.Commands
{
    /// <summary>
    /// Change DigitalOutput state
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class SetDigitalOutputCommand : DigitalOutputsCommand
    {
        /// <summary>
        /// Ports are numbered from 1 here; the executor subtracts 1 before it calls the controller.
        /// </summary>
        private int _portId;
        /// <summary>
        /// Only 0 counts as off when the executor reports the new level; any non-zero value counts
        /// as on.
        /// </summary>
        private int _value;

        /// <summary>
        /// Создает команду установки выхода.
        /// </summary>
        /// <param name="portId">Номер выхода.</param>
        /// <param name="value">Значение, которое необходимо установить.</param>
        public SetDigitalOutputCommand(int portId, int value)
        {
            _portId = portId;
            _value = value;
        }

        /// <summary>
        /// Номер выхода, значение которого необходимо установить.
        /// </summary>
        public int PortId
        {
            get { return _portId; }
            set { _portId = value; }
        }

        /// <summary>
        /// Значени выхода: 1 - on, 0 - off
        /// </summary>
        public int Value
        {
            get { return _value; }
            set { _value = value; }
        }
    }
}

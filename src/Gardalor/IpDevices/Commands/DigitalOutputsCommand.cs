using System;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.IpDevices.Commands
{
    /// <summary>
    /// Команда работы с цифровыми выходами
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public abstract class DigitalOutputsCommand : CameraCommand
    {
        /// <summary>
        /// Создает команду, работающую с цифровыми выходами.
        /// </summary>
        protected DigitalOutputsCommand() : base(Guid.Empty)
        {
        }
    }
}

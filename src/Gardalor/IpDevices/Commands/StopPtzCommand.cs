using System;

namespace Gardalor.IpDevices.Commands
{
    /// <summary>
    /// Команда остановки смещения камеры
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class StopPtzCommand : PtzCommand
    {
		
    }
}

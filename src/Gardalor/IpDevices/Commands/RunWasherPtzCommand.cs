using System;

namespace Gardalor.IpDevices.Commands
{
    /// <summary>
    /// Запуск омывателя
    /// </summary>
	[Serializable]
	[GardalorSerializable]
    public class RunWasherPtzCommand : PtzCommand
	{
	}
}

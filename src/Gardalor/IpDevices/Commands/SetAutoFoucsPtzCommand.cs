using System;

namespace Gardalor.IpDevices.Commands
{
	/// <summary>
	/// Команда включения режима автоматического фокуса
	/// </summary>
	[Serializable]
	[GardalorSerializable]
    public class SetAutoFoucsPtzCommand : PtzCommand
	{
	
	}
}

using System;

namespace Gardalor.IpDevices.Commands
{
	/// <summary>
	/// Команда переключения состояния стеклоочистителя.
	/// </summary>
	[Serializable]
	[GardalorSerializable]
    public class SwitchWiperPtzCommand : PtzCommand
	{
	
	}
}

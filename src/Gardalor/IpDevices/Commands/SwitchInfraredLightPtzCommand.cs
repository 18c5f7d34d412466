using System;

namespace Gardalor.IpDevices.Commands
{
	/// <summary>
	/// Команда переключения состояния оборудования для ночной съемки
	/// </summary>
    [Serializable]
    [GardalorSerializable]
	public class SwitchInfraredLightPtzCommand : PtzCommand
	{

	}
}

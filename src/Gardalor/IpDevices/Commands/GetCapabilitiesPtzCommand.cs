using System;

namespace Gardalor.IpDevices.Commands
{
    /// <summary>
	/// Команда запроса возможностей PTZ
	/// </summary>
	[Serializable]
	[GardalorSerializable]
	public class GetCapabilitiesPtzCommand : PtzCommand
	{
	
	}
}

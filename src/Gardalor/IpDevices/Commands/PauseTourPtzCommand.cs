using System;

namespace Gardalor.IpDevices.Commands
{
	/// <summary>
	/// Команда, приостанавливающая обход.
	/// </summary>
	[Serializable]
	[GardalorSerializable]
    public class PauseTourPtzCommand : TourPtzCommand
	{
	
	}
}

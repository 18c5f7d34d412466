using System;

namespace Gardalor.IpDevices.Commands
{
	/// <summary>
	/// Базовый класс PTZ-команд, имеющих отношение к "турам"
	/// </summary>
	[Serializable]
	[GardalorSerializable]
    public abstract class TourPtzCommand : PtzCommand
	{
	
	}
}

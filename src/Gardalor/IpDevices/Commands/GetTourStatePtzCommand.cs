using System;

namespace Gardalor.IpDevices.Commands
{
	/// <summary>
	/// Команда запроса состояния обхода
	/// </summary>
    [Serializable]
    [GardalorSerializable]
    public class GetTourStatePtzCommand : TourPtzCommand
	{
		
	}
}

using System;

namespace Gardalor.IpDevices.Commands
{
   /// <summary>
   /// Возврат Ptz в домашнюю позицию
   /// </summary>
	[Serializable]
	[GardalorSerializable]
    public class GoHomePtzCommand : PtzCommand
	{
	
	}
}

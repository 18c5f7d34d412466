using System;

namespace Gardalor.IpDevices.Commands
{
    /// <summary>
    /// PriorityLevel query command
    /// </summary>
	[Serializable]
	[GardalorSerializable]
    public class PriorityLevelQueryPtzCommand : PtzCommand
    {
    }
}

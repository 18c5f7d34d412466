using System;

namespace Gardalor.IpDevices.Commands
{
    /// <summary>
    /// Presets query command
    /// </summary>
	[Serializable]
	[GardalorSerializable]
    public class PresetsQueryPtzCommand : PtzCommand
    {
    }
}

/*
 * Describes one network interface for telemetry, storing its description and type and a speed
 * converted from bytes per second.
 */
using System;

namespace Gardalor.Telemetry.Models
{
    [GardalorSerializable]
    [Serializable]
    internal class NetworkInterfaceInfo
    {
        public NetworkInterfaceInfo(string description, string type, long speedBytesPerSecond)
        {
            Description = description;
            Type = type;
            // Integer division truncates, so 1,250,999 bytes per second gives 1250.
            SpeedKbs = speedBytesPerSecond / 1000L;
        }

        public string Description { get; }
        public string Type { get; }
        public long SpeedKbs { get; }
    }
}

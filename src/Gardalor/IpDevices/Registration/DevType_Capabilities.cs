using System;

namespace Gardalor.IpDevices.Registration
{
    /// <summary>
    /// What a registered device type can do beside live video (checked with HasFlag).
    /// </summary>
    [Flags]
    public enum DevType_Capabilities
    {
        None = 0,
        Archive = 1,
        DeviceArchive = 2,
        Export = 4
    }
}

using System;

namespace Gardalor.IpDevices
{
    /// <summary>
    /// What a device reports it can do; the driver hands it in, and the channel state and the
    /// capabilities event carry it to clients.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class DeviceCapabilities
    {
    }
}

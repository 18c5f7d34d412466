using System;
using System.Runtime.InteropServices;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// The channel has had no data for a long time (watched beside DeviceNoDataConnectionEvent by
    /// the connection monitors).
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    [Guid("C87B5ADD-2C2B-4114-A52B-674628A8698B")]
    public class DeviceContiniousNoConnectionEvent : DeviceStreamTypeRelatedEvent
    {
    }
}

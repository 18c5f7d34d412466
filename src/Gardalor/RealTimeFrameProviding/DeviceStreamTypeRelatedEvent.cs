using System;
using Gardalor.IpDevices;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// Base of a device's connection and data events that concern some of a channel's streams:
    /// StreamTypesMask names them.
    /// </summary>
    [Serializable]
    public abstract class DeviceStreamTypeRelatedEvent : RawEvent
    {
        public ChannelStreamTypes StreamTypesMask { get; set; }
    }
}

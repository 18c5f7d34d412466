/*
 * Bundles a server id, a client processor command and a monitor id into a serializable raw event.
 * The private setters mean only the constructor assigns these values.
 */
using System;
using System.Runtime.InteropServices;

namespace Gardalor.RealTimeFrameProviding
{
    [Serializable]
    [Guid("24113F55-549C-4A53-A3BF-903B959C8B4B")]
    [GardalorSerializable]
    public class UnifiedExternalCommandEvent : RawEvent
    {
        public Guid MonitorId { get; private set; }
        public global::IClientProcessor Command { get; private set; }
        public Guid ServerId { get; private set; }
        public UnifiedExternalCommandEvent(Guid serverId, global::IClientProcessor command, Guid monitorId)
        {
            ServerId = serverId;
            Command = command;
            MonitorId = monitorId;
        }
    }
}

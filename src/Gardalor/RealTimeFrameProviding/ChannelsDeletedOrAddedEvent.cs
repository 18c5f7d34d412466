/*
 * Serializable raw event with no payload; only its type and fixed Guid set it apart.
 */
using System;
using System.Runtime.InteropServices;

namespace Gardalor.RealTimeFrameProviding
{
    [Serializable]
    [Guid("8D2BC2BE-651E-4963-91EC-9FA0FD44E210")]
    [GardalorSerializable]
    public class ChannelsDeletedOrAddedEvent : RawEvent
    {
        public ChannelsDeletedOrAddedEvent() { }
    }
}

/*
 * Serializable raw event with no payload and a fixed Guid; its type alone distinguishes it.
 */
using System;
using System.Runtime.InteropServices;

namespace Gardalor.RealTimeFrameProviding
{
    [Serializable]
    [Guid("83F11123-E9FC-4D45-8CF3-11E574E73055")]
    [GardalorSerializable]
    public class ServerFcmMessageEvent : RawEvent
    {
        public ServerFcmMessageEvent() { }
    }
}

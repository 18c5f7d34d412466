/*
 * Serializable raw event with no payload; only its type and fixed Guid identify it.
 */
using System;
using System.Runtime.InteropServices;

namespace Gardalor.RealTimeFrameProviding
{
    [Serializable]
    [GardalorSerializable]
    [Guid("29EB1F69-EE47-465A-A8E4-0BD9D9A846C8")]
    public class SwitchToMulticastEvent : RawEvent
    {
        public SwitchToMulticastEvent()
        {
        }
    }
}

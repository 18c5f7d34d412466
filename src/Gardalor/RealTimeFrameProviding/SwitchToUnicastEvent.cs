/*
 * Payload-free serializable raw event relying on the implicit default constructor.
 */
using System;
using System.Runtime.InteropServices;

namespace Gardalor.RealTimeFrameProviding
{
    [Serializable]
    [GardalorSerializable]
    [Guid("72A2B085-46A5-488D-A3C4-0D5D3056B9D6")]
    public class SwitchToUnicastEvent : RawEvent
    {}
}

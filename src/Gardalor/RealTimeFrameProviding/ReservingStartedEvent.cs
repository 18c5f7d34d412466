using System;
using System.Runtime.InteropServices;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// A reserve server started to stand in for another server.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    [Guid("4D2BDA3B-B99B-4D9D-83F9-C43CC8787B7F")]
    public class ReservingStartedEvent : RawEvent
    {
    }
}

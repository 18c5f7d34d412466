using System;
using System.Runtime.InteropServices;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// A reserve server stopped standing in for another server.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    [Guid("EF647745-218E-4440-9FE9-511AE6604B82")]
    public class ReservingStoppedEvent : RawEvent
    {
    }
}

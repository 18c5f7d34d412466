using System;
using System.Runtime.InteropServices;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// An event from an external system.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    [Guid("5D8C807F-D603-4715-882A-6BC404589458")]
    public class ExternalEvent : RawEvent
    {
    }
}

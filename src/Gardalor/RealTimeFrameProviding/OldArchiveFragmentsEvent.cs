using System;
using System.Runtime.InteropServices;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// The archive holds fragments older than the archive depth.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    [Guid("C86A5435-1901-444D-9CE7-3C34835BCED5")]
    public class OldArchiveFragmentsEvent : RawEvent
    {
    }
}

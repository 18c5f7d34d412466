using System;
using System.Runtime.InteropServices;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// The speed of writing to the archive fell below what the channels need.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    [Guid("1679C536-95F6-47AD-B571-C8B4D2A34A84")]
    public class ArchiveWriteSpeedEvent : RawEvent
    {
    }
}

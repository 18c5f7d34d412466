using System;
using System.Runtime.InteropServices;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// A user exported a piece of a channel's archive.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    [Guid("EF7394CF-C145-4DD9-B407-72147B6FE83A")]
    public class ArchiveExportEvent : RawEvent
    {
    }
}

using System;
using System.Runtime.InteropServices;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// The archive holds links older than the archive depth.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    [Guid("16EFA3AC-DECD-478B-BFDA-BF0BC7549433")]
    public class OldArchiveLinksEvent : RawEvent
    {
    }
}

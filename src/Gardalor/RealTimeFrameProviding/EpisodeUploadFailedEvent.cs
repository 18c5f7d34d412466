using System;
using System.Runtime.InteropServices;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// A video episode could not be saved to the archive (the failed counterpart of EpisodeUploadCompletedEvent).
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    [Guid("EAC3423E-F5EF-4512-892A-F9866500E5CE")]
    public class EpisodeUploadFailedEvent : RawEvent
    {
    }
}

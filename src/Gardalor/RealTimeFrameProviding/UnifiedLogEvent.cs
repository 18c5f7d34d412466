using System;
using System.Runtime.InteropServices;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// A record of the unified log read back from the archive (EventDbMapper,
    /// EventArchiveConverter): the id of the event type it stands for and that event's saved
    /// field values.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    [Guid("12CEFDCD-125C-43C5-8706-977EDDC51ABD")]
    public class UnifiedLogEvent : RawEvent
    {
        public Guid EventType;

        public object[] EventParams;
    }
}

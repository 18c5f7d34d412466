/*
 * Carries one archive recording flag in a serializable raw event; the constructor sets it and the
 * public field can still be changed later.
 */
using System;

using Gardalor.Events;

namespace Gardalor.RealTimeFrameProviding
{
    [Serializable]
    [GardalorSerializable]
    public class ArchiveRecChangedEvent : RawEvent
    {
        public bool ArchiveRecState;

        public ArchiveRecChangedEvent(bool archiveRecState)
        {
            this.ArchiveRecState = archiveRecState;
        }
    }
}

/*
 * Wraps another raw event as its readonly EventInitiator, so a receiver can reach the wrapped
 * event through this one. The reference is not copied.
 */
using System;
using System.Runtime.InteropServices;

using Gardalor.Events;

namespace Gardalor.RealTimeFrameProviding
{
    [Serializable]
    [GardalorSerializable]
    [Guid("4B6F1FA6-0A94-45BB-8969-1CE20296E661")]
    public class DoorphoneAddToLogEvent : RawEvent
    {
        public readonly RawEvent EventInitiator;

        public DoorphoneAddToLogEvent(RawEvent rawEvent)
        {
            this.EventInitiator = rawEvent;
        }
    }
}

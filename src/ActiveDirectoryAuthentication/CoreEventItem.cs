/*
 * Wraps a CoreEvent as a timed event, taking its time from the raw event and its channel from the
 * CoreEvent; Dispose does nothing.
 */
using Gardalor.RealTimeFrameProviding;

namespace ActiveDirectoryAuthentication
{
    public class CoreEventItem :
        TimedEventBase
    {
        public CoreEvent Event;

        public CoreEventItem(CoreEvent coreEvent) :
            base(coreEvent.RawEvent.EventTime, coreEvent.ChannelId)
        {
            Event = coreEvent;
        }

        public override void Dispose()
        {
        }
    }
}

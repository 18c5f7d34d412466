/*
 * Wraps a core event as an archive item, keyed by its raw event time and channel id.
 */
using Gardalor.RealTimeFrameProviding;

public class CoreEventEntry : ArchiveItemBase
{
    public CoreEvent CoreEvent;

    public CoreEventEntry(CoreEvent coreEvent)
        : base(coreEvent.RawEvent.EventTime, coreEvent.ChannelId)
    {
        this.CoreEvent = coreEvent;
    }

    public override void Dispose()
    {
    }
}

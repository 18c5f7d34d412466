/*
 * Data carried with a channel event: its channel, event type and category, channel state and raw
 * event.
 */
using Gardalor;
using Gardalor.RealTimeFrameProviding;

public interface ChannelEventArgs
{
    System.Guid ChannelId { get; set; }
    System.Type EventType { get; set; }
    ChannelState ChannelState { get; set; }
    RawEvent RawEvent { get; set; }
    EventCategories EventCategory { get; set; }
}

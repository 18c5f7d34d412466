/*
 * Mutable description of a channel event, with settable channel state, raw event and event
 * category.
 */
using Gardalor.RealTimeFrameProviding;

public interface IChannelEventDescription
{
    ChannelState ChannelState { get; set; }
    RawEvent RawEvent { get; set; }
    EventCategories EventCategory { get; set; }
}

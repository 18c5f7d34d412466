/*
 * Contract pairing a channel state with an event category, both of them settable.
 */
using Gardalor.RealTimeFrameProviding;

namespace Gardalor
{
    public interface IChannelEventInfo
    {
        ChannelState ChannelState { get; set; }
        EventCategories EventCategory { get; set; }
    }
}

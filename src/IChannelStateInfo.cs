/*
 * Mutable pair holding a channel's state and its event category.
 */
using Gardalor.RealTimeFrameProviding;

public interface IChannelStateInfo {
    ChannelState ChannelState { get; set; }
    EventCategories EventCategory { get; set; }

}

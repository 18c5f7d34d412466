/*
 * Exposes the channel state of the real-time frame layer as a settable property.
 */
using Gardalor.RealTimeFrameProviding;

public interface IChannelStateHolder
{
    ChannelState ChannelState { get; set; }
}

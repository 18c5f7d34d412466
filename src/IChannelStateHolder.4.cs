/*
 * Exposes a channel state that can be both read and replaced.
 */
using Gardalor.RealTimeFrameProviding;

public interface IChannelStateHolder
{
    ChannelState ChannelState { get; set; }
}

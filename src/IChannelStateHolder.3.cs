/*
 * Contract for an object whose ChannelState can be read and replaced.
 */
using Gardalor.RealTimeFrameProviding;

public interface IChannelStateHolder
{
    ChannelState ChannelState { get; set; }
}

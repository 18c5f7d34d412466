/*
 * Holds a ChannelState value that callers can both read and replace.
 */
using Gardalor.RealTimeFrameProviding;

public interface IChannelStateHolder
{
    ChannelState ChannelState { get; set; }
}

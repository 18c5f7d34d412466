/*
 * Raises ChannelChanged with the Guid of the channel that changed.
 */
using System;

public interface IChannelEventSource
{
    event Action<Guid> ChannelChanged;
}

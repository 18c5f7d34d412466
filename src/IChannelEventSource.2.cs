/*
 * Exposes one event that passes a channel's Guid to its subscribers.
 */
using System;

public interface IChannelEventSource
{
    event Action<Guid> ChannelChanged;
}

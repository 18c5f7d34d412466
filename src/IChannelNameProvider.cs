/*
 * Looks up a channel's name and enabled state by its Guid.
 */
using System;

public interface IChannelNameProvider
{
    string GetChannelName(Guid channelId);
    bool IsChannelEnabled(Guid channelId);
}

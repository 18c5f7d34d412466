/*
 * Subscribes or unsubscribes a subscriber id on a channel id, and can be disposed.
 */
using System;

public interface IChannelBinder : IDisposable
{
    void Subscribe(Guid channelId, Guid subscriberId);
    void Unsubscribe(Guid channelId, Guid subscriberId);
}

/*
 * Disposable subscription to one channel that tries subscribing with requests and signals when it
 * is disconnected.
 */
using System;

public interface IChannelSubscription : IDisposable
{
    event Action Disconnected;
    Guid ChannelId { get; }

    bool TrySubscribe(SubscriptionRequest request);
}

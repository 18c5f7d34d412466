/*
 * Disposable filter for one channel id that tests criteria and exposes an Invalidated event.
 */
using System;

public interface IChannelFilter : IDisposable
{
    event Action Invalidated;
    Guid ChannelId { get; }
    bool Matches(ChannelFilterCriteria criteria);
}

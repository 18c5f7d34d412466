/*
 * Disposable stream of one channel that reads frames with given settings and exposes a Closed
 * event.
 */
using System;
using Gardalor;

public interface IChannelStream : IDisposable
{
    bool TryReadFrame(StreamSettings settings);

    event Action Closed;
    Guid ChannelId { get; }
}

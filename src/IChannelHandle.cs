/*
 * Disposable handle to one channel that raises Closed, exposes its channel id, and reports whether
 * a command was applied.
 */
using System;

#pragma warning disable 1591
#pragma warning disable 1591
public interface IChannelHandle : IDisposable
{
    event Action Closed;

    Guid ChannelId { get; }

    bool TryApply(Gardalor.RealTimeFrameProviding.ChannelCommand command);
}
#pragma warning restore 1591

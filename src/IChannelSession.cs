/*
 * Disposable per-channel session that exposes its channel id and a StateChanged event, and tries
 * commands, returning a bool.
 */
using System;
using Gardalor;
using Gardalor.RealTimeFrameProviding;

public interface IChannelSession: IDisposable  {
	event Action StateChanged;
	Guid ChannelId { get; }
	bool TryHandleCommand(ChannelCommandArgs args);
}

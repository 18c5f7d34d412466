/*
 * Dispatches messages and tells whether a track id on a channel is subscribed.
 */
using System;

public interface ITrackDispatcher
{
    void Dispatch(DispatchMessage message);
    bool IsSubscribed(Guid channelId, int trackId);
}

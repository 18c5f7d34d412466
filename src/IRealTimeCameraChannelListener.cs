using System;

/// <summary>
/// Listens to the events of real-time camera channels: a channel is subscribed by id, only the raw
/// event types added as filters are passed on, through EventReceived.
/// </summary>
public interface IRealTimeCameraChannelListener : IDisposable
{
    event EventHandler<ChannelEventArgs> EventReceived;

    void AddEventFilter<TEvent>();

    void SubscribeById(Guid channelId);

    void ReleaseById(Guid channelId);
}

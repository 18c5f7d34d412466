/*
 * Carries a channel's id, state, event type, raw event and category for channel event handlers.
 */
using System;
using Gardalor.RealTimeFrameProviding;

internal sealed class RealTimeChannelEventArgs : ChannelEventArgs
{
    public Guid ChannelId { get; set; }

    public ChannelState ChannelState { get; set; }

    public Type EventType { get; set; }

    public RawEvent RawEvent { get; set; }

    public EventCategories EventCategory { get; set; }
}

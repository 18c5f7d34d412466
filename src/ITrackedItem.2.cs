/*
 * An item found while tracking: id, channel, timestamp, source frame and position rectangle.
 */
using System;
using System.Windows;

public interface ITrackedItem
{
    Guid Id { get; }

    Guid ChannelId { get; }

    DateTime Timestamp { get; }

    IDecodedFrame2 Source { get; }

    Rect Position { get; }
}

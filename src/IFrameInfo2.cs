/*
 * Read-only description of one frame: its id, channel, timestamp, image, Rect position and archive
 * part link.
 */
using System;
using System.Windows;
using Gardalor.Archiving;

public interface IFrameInfo2 {
    Guid Id { get; }

    Guid ChannelId { get; }

    DateTime Timestamp { get; }

    IImageFrame Frame { get; }

    Rect Position { get; }

    FramePartLink PartLink { get; }
}

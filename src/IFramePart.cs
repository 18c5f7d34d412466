/*
 * Describes a piece of a frame: its ids, timestamp, decoded image, position rectangle and archive
 * link.
 */
using System;
using System.Windows;
using Gardalor.Archiving;

public interface IFramePart
{
    Guid Id { get; }

    Guid SourceId { get; }

    DateTime Timestamp { get; }

    IDecodedVideoFrame Image { get; }

    Rect Position { get; }

    FramePartLink Link { get; }
}

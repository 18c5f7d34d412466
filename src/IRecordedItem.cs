/*
 * Read-only view of one recorded item: its ids, creation time, decoded frame payload, a WPF Rect
 * position and a frame part link.
 */
using System;
using System.Windows;

using Gardalor.Archiving;

public interface IRecordedItem
{
    Guid Id { get; }

    Guid SourceId { get; }

    DateTime CreatedTime { get; }

    IDecodedVideoFrame Payload { get; }

    Rect Position { get; }

    FramePartLink PartLink { get; }
}

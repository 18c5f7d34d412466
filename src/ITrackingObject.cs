/*
 * Read-only view of a tracked object: its id and channel id, last-seen time, decoded frame,
 * position rectangle and archive frame-part link.
 */
using System;
using System.Windows;
using Gardalor.Archiving;

public interface ITrackingObject
{
    Guid Id { get; }

    Guid ChannelId { get; }

    DateTime LastSeen { get; }

    IDecodedVideoFrame Frame { get; }

    Rect Position { get; }

    FramePartLink PartLink { get; }
}

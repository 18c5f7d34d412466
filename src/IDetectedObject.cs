/*
 * Read-only view of one detected object: ids, timestamp, class image, position Rect and source
 * frame part.
 */
using System;
using System.Windows;
using Gardalor.Archiving;

public interface IDetectedObject
{
    Guid Id { get; }
    Guid SessionId { get; }
    DateTime Timestamp { get; }
    IFrameImage ObjectClass { get; }
    Rect Position { get; }
    FramePartLink FramePart { get; }
}

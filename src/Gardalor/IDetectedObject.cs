/*
 * Read-only view of a detected object: its id, channel, timestamp, decoded frame, WPF Rect
 * position and archive frame-part link.
 */
namespace Gardalor
{
    using Gardalor.Archiving;
    using System;
    using System.Windows;

    public interface IDetectedObject
    {
        Guid Id { get;}
        Guid ChannelId { get;}
        DateTime Timestamp { get;}
        IDecodedVideoFrame Frame { get;}
        Rect Position { get;}
        FramePartLink PartLink { get;}
    }
}

using System;
using System.Windows;
using Archiving = Gardalor.Archiving;

public interface IDetectedFramePart
{
    Guid Id { get; }
    Guid ChannelId { get; }
    DateTime Timestamp { get; }
    IVideoFrame2 Image { get; }
    Rect Position { get; }
    Archiving.FramePartLink Link { get; }
}

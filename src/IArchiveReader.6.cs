/*
 * Per-channel archive access for video or non-video data. FindPosition locates a position from a
 * time, MovePosition steps from a position, and TryReadFrame reads the frame there; randomRead
 * defaults to true.
 */
using System;
using Gardalor.Archiving;
using Gardalor.RealTimeFrameProviding;

public interface IArchiveReader : IDisposable, IClosableResource
{
    ArchivePos FindPosition(Guid channelId, bool isVideo, DateTime time, bool forward);
    ArchivePos MovePosition(Guid channelId, bool isVideo, ArchivePos position, bool forward, bool onlyKeyFrames);
    FrameRef TryReadFrame(Guid channelId, bool isVideo, ArchivePos framePos, bool randomRead = true);
}

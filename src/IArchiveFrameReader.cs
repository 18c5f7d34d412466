/*
 * Reads frames from a channel's archive, choosing the video or the non-video stream with isVideo.
 * A position is found by time or next to a known position, searching forward or backward, and the
 * frame at that position is then read.
 */
using System;
using Gardalor.Archiving;
using Gardalor.RealTimeFrameProviding;

public interface IArchiveFrameReader : IDisposable, IConnectionHandle
{
    ArchivePos FindArchivePosition(Guid channelId, bool isVideo, DateTime time, bool searchForward);
    ArchivePos FindNearestPosition(Guid channelId, bool isVideo, ArchivePos position, bool searchForward, bool includeCurrent);
    FrameRef TryReadFrame(Guid channelId, bool isVideo, ArchivePos framePos, bool randomRead = true);
}

/*
 * Reads archived frames by position: it finds a position near a time, steps to the next position
 * in a direction (optionally key frames only) and reads the frame there.
 */
using System;
using Gardalor.Archiving;
using Gardalor.RealTimeFrameProviding;

public interface IArchiveFrameReader2 : IDisposable, ISessionHandle
{
    ArchivePos FindArchivePos(Guid channelId, bool isVideo, DateTime time, bool isForward);
    ArchivePos NextArchivePos(Guid channelId, bool isVideo, ArchivePos currentPos, bool isForward, bool keyFramesOnly);
    FrameRef TryReadFrame(Guid channelId, bool isVideo, ArchivePos framePos, bool randomRead = true);
}

/*
 * Reads archived frames per channel: find a position by time, step to the next position, then read
 * the frame there.
 */
using System;
using Gardalor.Archiving;
using Gardalor.RealTimeFrameProviding;

public interface IArchiveReader : IDisposable, IConnectionHandle
{
    ArchivePos GetPositionByTime(Guid channelId, bool isVideo, DateTime time, bool searchForward);
    ArchivePos GetNextPosition(Guid channelId, bool isVideo, ArchivePos position, bool searchForward, bool keyFramesOnly);
    /// <summary>
    /// randomRead defaults to true.
    /// </summary>
    FrameRef TryReadFrame(Guid channelId, bool isVideo, ArchivePos framePos, bool randomRead = true);
}

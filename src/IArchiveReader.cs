/*
 * Per-channel archive access that finds a position by time or relative to another position, in
 * either direction, and then tries to read the frame at that position. It also acts as a
 * connection handle.
 */
using Gardalor.Archiving;
using Gardalor.RealTimeFrameProviding;
using System;

public interface IArchiveReader : IDisposable, IConnectionHandle
{
    ArchivePos FindPosition(Guid channelId, bool isVideo, DateTime time, bool forward);
    ArchivePos FindPositionRelative(Guid channelId, bool isVideo, ArchivePos position, bool forward, bool includeCurrent);
    FrameRef TryReadFrame(Guid channelId, bool isVideo, ArchivePos framePos, bool randomRead = true);
}

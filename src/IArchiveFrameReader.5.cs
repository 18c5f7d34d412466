/*
 * Frame reading contract: seek a channel's video or non-video stream by time or from an existing
 * position, then read the frame at the returned ArchivePos. It is disposable.
 */
using System;
using Gardalor.Archiving;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Schedule;

public interface IArchiveFrameReader : IDisposable, IArchiveReaderBase
{
    ArchivePos SeekByTime(Guid channelId, bool isVideo, DateTime dateTime, bool isRandomRead);
    ArchivePos SeekByPosition(Guid channelId, bool isVideo, ArchivePos pos, bool isForward, bool isRandomRead);

    FrameRef TryReadFrame(
        Guid channelId, 
        bool isVideo, 
        ArchivePos framePos, 
        bool randomRead = true);
}

/*
 * Disposable, seekable reader over an archive, where every lookup names a channel and whether the
 * stream is video. It turns a time, or an existing position, into an ArchivePos by searching
 * forward or backward, optionally among key frames only, and then reads the frame at that
 * position.
 */
using System;
using Gardalor.Archiving;
using Gardalor.RealTimeFrameProviding;
#pragma warning disable 1591
#pragma warning disable 1591
public interface IArchiveReader :
    IDisposable,
    ISeekableSource
{
    ArchivePos GetArchivePosByTime(Guid channelId, bool isVideo, DateTime time, bool searchForward);

    ArchivePos FindArchivePos(
        Guid channelId,
        bool isVideo,
        ArchivePos position,
        bool searchForward,
        bool keyFrameOnly);

    /// <summary>
    /// randomRead defaults to true, so a caller reading in sequence has to pass false itself.
    /// </summary>
    FrameRef TryReadFrame(Guid channelId, bool isVideo, ArchivePos framePos, bool randomRead = true);
}
#pragma warning restore 1591

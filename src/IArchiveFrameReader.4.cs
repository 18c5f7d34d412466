/*
 * Reads archived frames per channel, with a flag choosing the video or non-video stream. A
 * position is found by time, may then be stepped forward or backward (optionally to key frames
 * only), and the resulting ArchivePos is passed to TryReadFrame; the reader is disposable and
 * closeable.
 */
using System;
using Gardalor.Archiving;
using Gardalor.RealTimeFrameProviding;

public interface IArchiveFrameReader : IDisposable, ICloseableResource
{
    ArchivePos FindArchivePosition(Guid channelId, bool isVideo, DateTime time, bool forward);

    ArchivePos SeekArchivePosition(Guid channelId, bool isVideo, ArchivePos position, bool forward, bool keyFrameOnly);

    /// <summary>
    /// randomRead is true when the caller omits it.
    /// </summary>
    FrameRef TryReadFrame(Guid channelId, bool isVideo, ArchivePos framePos, bool randomRead = true);
}

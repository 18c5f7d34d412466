/*
 * Contract for random access to a channel's archived frames, with video and non-video streams
 * chosen by isVideo. A position is found from a time or stepped on from an earlier ArchivePos, and
 * is then passed to TryReadFrame. The reader is disposable and is also a connection handle.
 */
using System;

using Gardalor.Archiving;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor
{
    public interface IArchiveFrameReader : IDisposable,
        IConnectionHandle
    {
        ArchivePos FindArchivePosition(Guid channelId, bool isVideo, DateTime time, bool forward);
        ArchivePos SeekArchivePosition(Guid channelId, bool isVideo, ArchivePos position, bool forward, bool keyFrameOnly);

        /// <summary>
        /// randomRead defaults to true when it is omitted.
        /// </summary>
        FrameRef TryReadFrame(Guid channelId, bool isVideo, ArchivePos framePos,
            bool randomRead = true);
    }
}

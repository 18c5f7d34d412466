/*
 * Contract for reading archived frames and their links. Batch loads start from a link with an
 * offset, a frame count and a direction. Other calls find one link by type or time, list links,
 * list video fragments, or report storage size.
 */
using System;
using Gardalor.Archiving;
using Gardalor.RealTimeFrameProviding;

public interface IArchiveFrameLoader
{
    /// <summary>
    /// Returns an int and passes frames and their links back through out arrays; skip, speed and
    /// isOnlyI are plain input arguments.
    /// </summary>
    int LoadFrames(FrameLink link, int offset, int framesNum, bool forward, bool isCanSkip, double speed, bool isOnlyI, out RawFrameWrapper[] frames, out FrameLink[] linksReadArchiveDataHeader);

    FrameLink FindFrameLink(FrameLink link, FrameTypes frameType, bool forward, bool includeCurrent);

    /// <summary>
    /// Unlike LoadFrames, takes previously loaded frames and links as input and also returns a
    /// position through out pos.
    /// </summary>
    int LoadFramesWithDepends(FrameLink link, int offset, int framesNum, bool forward, RawFrameWrapper[] prevFrames, FrameLink[] prevLinks, bool isLoadOnlyI, out int pos, out RawFrameWrapper[] frames, out FrameLink[] links);

    FrameLink FindLinkAt(Guid channelId, DateTime time, bool? forward, FrameTypes frameType);

    System.Collections.Generic.List<FrameLink> GetFrameLinks(Guid channelId, DateTime time, bool forward, int count, FrameTypes frameType);

    int GetVideoFragments(Guid channelId, DateTime startTime, DateTime endTime, int maxCount, out VideoFragment[] fragments);

    long GetStorageSize();
}

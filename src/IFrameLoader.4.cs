/*
 * Reads archived frames by link or by channel and time. LoadFrames and LoadFramesWithDepends
 * return a count and fill output arrays of frames and their links, reading forward or backward
 * from an offset; the second one also takes frames loaded earlier and reports a position. Other
 * members find links, list fragments and report the archive size.
 */
using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.Archiving;
using Gardalor.RealTimeFrameProviding;

public interface IFrameLoader
{
    int LoadFrames(FrameLink link, int offset, int framesNum, bool forward, bool isCanSkip, double speed, bool isOnlyI, out RawFrameWrapper[] frames, out FrameLink[] linksReadArchiveDataHeader);

    FrameLink FindLinkByType(FrameLink link, FrameTypes frameType, bool forward, bool flag);

    int LoadFramesWithDepends(FrameLink link, int offset, int framesNum, bool forward, RawFrameWrapper[] prevFrames, FrameLink[] prevLinks, bool isLoadOnlyI, out int pos, out RawFrameWrapper[] frames, out FrameLink[] links);

    /// <summary>
    /// Direction is nullable here, so a caller can leave it unset, unlike the other lookups.
    /// </summary>
    FrameLink FindFrameLink(Guid channelId, DateTime time, bool? forward, FrameTypes frameType);

    List<FrameLink> GetFrameLinks(Guid channelId, DateTime time, bool forward, int count, FrameTypes frameType);

    int GetFragments(Guid channelId, DateTime fromTime, DateTime toTime, int maxCount, out VideoFragment[] fragments);

    long GetArchiveSize();
}

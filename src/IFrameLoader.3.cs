/*
 * Contract for reading the archive. It finds frame links by channel and time, or relative to
 * another link by frame type and direction. It loads frames from a link using an offset, a count
 * and a direction, and also reports video fragments and total archive size. LoadFramesWithDepends
 * also receives frames and links that were already loaded, and returns a position through pos.
 */
using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.Archiving;
using Gardalor.RealTimeFrameProviding;

public interface IFrameLoader
{
    int LoadFrames(FrameLink link, int offset, int framesNum, bool forward, bool isCanSkip, double speed, bool isOnlyI, out RawFrameWrapper[] frames, out FrameLink[] linksReadArchiveDataHeader);

    FrameLink FindNextLink(FrameLink link, FrameTypes frameType, bool forward, bool includeCurrent);

    int LoadFramesWithDepends(FrameLink link, int offset, int framesNum, bool forward, RawFrameWrapper[] prevFrames, FrameLink[] prevLinks, bool isLoadOnlyI, out int pos, out RawFrameWrapper[] frames, out FrameLink[] links);

    FrameLink FindLink(Guid channelId, DateTime time, bool? forward, FrameTypes frameType);

    List<FrameLink> GetFrameLinks(Guid channelId, DateTime time, bool forward, int count, FrameTypes frameType);

    int GetVideoFragments(Guid channelId, DateTime start, DateTime end, int maxCount, out VideoFragment[] fragments);

    long GetArchiveSize();
}

/*
 * Reads archived frames through FrameLink references. A link is found by time or by stepping from
 * another link by frame type, and links can also be listed. Frames are then loaded in batches
 * forward or backward, with options for skipping, speed and I-frames only. It also returns video
 * fragments in a time range and a total size.
 */
using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.Archiving;
using Gardalor.RealTimeFrameProviding;

public interface IFrameLoader
{
    /// <summary>
    /// Returns a count and hands back parallel arrays of frames and their links through out
    /// parameters.
    /// </summary>
    int LoadFrames(FrameLink link, int offset, int framesNum, bool forward, bool isCanSkip, double speed, bool isOnlyI, out RawFrameWrapper[] frames, out FrameLink[] linksReadArchiveDataHeader);

    FrameLink FindNextLink(FrameLink link, FrameTypes frameType, bool forward, bool skipCurrent);

    /// <summary>
    /// Takes the frames and links of an earlier batch next to the new request, and returns a
    /// position plus new frame and link arrays.
    /// </summary>
    int LoadFramesWithDepends(FrameLink link, int offset, int framesNum, bool forward, RawFrameWrapper[] prevFrames, FrameLink[] prevLinks, bool isLoadOnlyI, out int pos, out RawFrameWrapper[] frames, out FrameLink[] links);

    FrameLink FindLinkByTime(Guid channelId, DateTime time, bool? forward, FrameTypes frameType);

    List<FrameLink> ListLinks(Guid channelId, DateTime time, bool forward, int count, FrameTypes frameType);

    int GetFragments(Guid channelId, DateTime from, DateTime to, int maxCount, out VideoFragment[] fragments);

    long GetTotalSize();
}

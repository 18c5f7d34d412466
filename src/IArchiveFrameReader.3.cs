/*
 * Reads recorded frames from an archive. It finds frame links by channel and time or next to a
 * given link, loads batches of raw frames with their links in either direction, lists video
 * fragments in a time range and reports storage size. A FrameLink returned by the find methods has
 * the type that the load methods take as their start.
 */
using Gardalor;
using Gardalor.Archiving;
using Gardalor.RealTimeFrameProviding;
using System;
using System.Collections.Generic;

public interface IArchiveFrameReader
{
    int LoadFrames(FrameLink link, int offset, int framesNum, bool forward, bool isCanSkip, double speed, bool isOnlyI, out RawFrameWrapper[] frames, out FrameLink[] linksReadArchiveDataHeader);

    FrameLink FindNextFrameLink(FrameLink link, FrameTypes frameType, bool forward, bool isOnlyI);

    /// <summary>
    /// prevFrames and prevLinks hand in an earlier batch along with the new request, and pos is an
    /// extra output besides the frames and links.
    /// </summary>
    int LoadFramesWithDepends(FrameLink link, int offset, int framesNum, bool forward, RawFrameWrapper[] prevFrames, FrameLink[] prevLinks, bool isLoadOnlyI, out int pos, out RawFrameWrapper[] frames, out FrameLink[] links);

    FrameLink FindFrameLink(Guid channelId, DateTime time, bool? forward, FrameTypes frameType);

    List<FrameLink> FindFrameLinks(Guid channelId, DateTime time, bool forward, int count, FrameTypes frameType);

    int GetVideoFragments(Guid channelId, DateTime startTime, DateTime endTime, int maxCount, out VideoFragment[] fragments);

    long GetStorageSize();
}

/*
 * Declares archive reads keyed either by a FrameLink or by a channel id and time. They load
 * batches of raw frames with their links through out arrays, locate links by frame type and
 * direction, list a given count of links, count video fragments in a time range up to maxCount,
 * and report a total byte count.
 */
using Gardalor;
using Gardalor.Archiving;

public interface IFrameLoader
{
    int LoadFrames(
        FrameLink link,
        int offset,
        int framesNum,
        bool forward,
        bool isCanSkip,
        double speed,
        bool isOnlyI,
        out Gardalor.RealTimeFrameProviding.RawFrameWrapper[] frames,
        out FrameLink[] linksReadArchiveDataHeader);

    FrameLink FindLink(FrameLink link, FrameTypes frameTypes, bool forward, bool inclusive);

    /// <summary>
    /// Unlike LoadFrames, this takes previously loaded frames and links as input and also returns a
    /// position through the pos out parameter.
    /// </summary>
    int LoadFramesWithDepends(
        FrameLink link,
        int offset,
        int framesNum,
        bool forward,
        Gardalor.RealTimeFrameProviding.RawFrameWrapper[] prevFrames,
        FrameLink[] prevLinks,
        bool isLoadOnlyI,
        out int pos,
        out Gardalor.RealTimeFrameProviding.RawFrameWrapper[] frames,
        out FrameLink[] links);

    /// <summary>
    /// Direction is a nullable bool here, while the other lookups take a plain bool.
    /// </summary>
    FrameLink FindLinkAt(System.Guid channelId, System.DateTime time, bool? forward, FrameTypes frameTypes);

    System.Collections.Generic.List<FrameLink> GetLinks(System.Guid channelId, System.DateTime time, bool forward, int count, FrameTypes frameTypes);

    int CountFragments(System.Guid channelId, System.DateTime start, System.DateTime end, int maxCount, out VideoFragment[] fragments);

    long GetTotalBytes();
}

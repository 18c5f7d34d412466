using System;
using Gardalor;
using Gardalor.Archiving;
using Gardalor.RealTimeFrameProviding;

/// <summary>
/// An archive frame as the expert players and the DVR provider name it: FrameRequestDataWithLink
/// with the frame type, the physical link and the end-of-search flag under their names there.
/// </summary>
public class ArchiveFrameItem : FrameRequestDataWithLink, IReferencedData
{
    public ArchiveFrameItem(Guid reqId, FrameTypes frameType, FrameRef frame, FrameLink link, bool? seachPhaseTwoComplete)
        : base(reqId, frameType, frame, link, seachPhaseTwoComplete)
    {
    }

    public FrameTypes frameType
    {
        get { return FrameType; }
    }

    public FrameLink physLink
    {
        get { return Link; }
    }

    /// <summary>
    /// True once the search has reached the end of the data; null while more may follow.
    /// </summary>
    public bool? SeachPhaseTwoComplete
    {
        get { return IsEndOfArchive; }
    }

    public ArchiveFrameItem GetCopy()
    {
        return (ArchiveFrameItem)CreateReferencedCopy();
    }

    /// <summary>
    /// Copies stay ArchiveFrameItems, so holders that cast a referenced copy back to their type get
    /// one.
    /// </summary>
    public new IReferencedData CreateReferencedCopy()
    {
        return new ArchiveFrameItem(reqId, FrameType, frame != null ? frame.GetCopy() : null, Link, IsEndOfArchive);
    }
}

using System;
using Gardalor;
using Gardalor.Archiving;
using Gardalor.RealTimeFrameProviding;

/// <summary>
/// An archive frame handed to players and distributors: the name that the newer playback code
/// gives FrameRequestDataWithLink. It owns its frame; copies carry their own frame reference, so
/// each copy is disposed on its own.
/// </summary>
public class ArchiveFrame : FrameRequestDataWithLink, IReferencedData
{
    public ArchiveFrame(Guid reqId, FrameTypes frameType, FrameRef frame, FrameLink link, bool? isEndOfArchive)
        : base(reqId, frameType, frame, link, isEndOfArchive)
    {
    }

    /// <summary>
    /// The copy that a distributor queues in place of the caller's frame.
    /// </summary>
    public ArchiveFrame FilteredClone()
    {
        return (ArchiveFrame)CreateReferencedCopy();
    }

    /// <summary>
    /// Copies stay ArchiveFrames, so holders that cast a referenced copy back to their type get one.
    /// </summary>
    public new IReferencedData CreateReferencedCopy()
    {
        return new ArchiveFrame(reqId, FrameType, frame != null ? frame.GetCopy() : null, Link, IsEndOfArchive);
    }
}

/*
 * Pairs a frame part link with its search status. The second constructor builds the status from
 * time and direction: found, with the link's source id, or not found, with Guid.Empty, when the
 * link is null.
 */
using System;
using System.Collections.Concurrent;
using Gardalor.Archiving;
using CommonTools;

public class FramePartResult
{
    public Gardalor.Archiving.FramePartLink Link;

    public Gardalor.Archiving.ArchiveFramePartResultStatus Status;

    public FramePartResult(Gardalor.Archiving.FramePartLink link,
        Gardalor.Archiving.ArchiveFramePartResultStatus status)
    {
        this.Link = link;
        this.Status = status;
    }

    public FramePartResult(Gardalor.Archiving.FramePartLink link,
        DateTime time, bool forward)
    {
        Link = link;
        if (link == null)
        {
            Status = new Gardalor.Archiving.ArchiveFramePartResultStatus(time, forward, false,
                Guid.Empty);
        }
        else
        {
            Status = new Gardalor.Archiving.ArchiveFramePartResultStatus(time, forward, true,
                link.srcid);
        }
    }
}

/*
 * Event archive contract: reports whether an archive is open, exposes and creates event writers,
 * writes core events, and opens an archive by type and id.
 */
using Gardalor.Archiving;
using Gardalor.NewArchive;
using Gardalor.RealTimeFrameProviding;
using System;

public interface IEventArchive
{
    bool IsArchiveOpen { get; }
    IMatchable EventWriter { get; }
    void WriteEventAsync(CoreEvent coreEvent);
    IFrameWriter2 OpenArchive(ArchiveTypes archiveType, Guid archiveId);
    IMatchable CreateEventWriter();
}

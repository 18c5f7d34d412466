/*
 * Writes core events into an archive opened per archive type and channel. It reports whether an
 * archive is open and exposes the current archive both as a property and as a method.
 */
using System;
using Gardalor.NewArchive;
using Gardalor.RealTimeFrameProviding;

public interface IEventArchiveWriter
{
    void WriteEventAsync(CoreEvent coreEvent);
    bool IsArchiveOpen { get; }

    IFrameWriter OpenArchive(ArchiveTypes archiveType,
        Guid channelId);

    IMatchable CurrentArchive { get; }

    IMatchable GetCurrentArchive();
}

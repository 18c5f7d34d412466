/*
 * Contract for querying an archive: reading its catalog, checking whether a channel has records at
 * a time, opening media readers and cursors, searching frame part links and events, and reporting
 * storage size, usage and status. It extends IArchiveTimeInfo, so implementers also expose HasData
 * and LastUpdated. The search methods return an int and hand their results back through out lists
 * or an out link.
 */
using System;
using System.Collections.Generic;
using Gardalor.Archiving;
using Gardalor.Archiving.InteractiveSearch;
using Gardalor.NewArchive;
using Gardalor.RealTimeFrameProviding;

public interface IArchiveAccess : IArchiveTimeInfo
{
    IFrameLoader CurrentCursor { get; }

    ArchiveCatalog GetArchiveDescriptor();

    bool HasRecordsAt(
        Guid channelId,
        DateTime dateTime);

    IMediaReader<ArchiveMediaKey> OpenMediaReader(ArchiveMediaKey channelDivision);
    
    IArchiveCursor ResolveFrameHandle(ArchiveChannelKey simpleDateTime, ArchiveMediaKey channelDivision);
 
    /// <summary>
    /// FindFramePartLinks and CountFramePartLinks take the same arguments, and both fill links
    /// through an out parameter.
    /// </summary>
    int FindFramePartLinks(
        List<Guid> channelIds,
        InteractiveSearchParams parameters,
        ArchiveTypes archiveType,
        out List<FramePartLink> links);
    
    int CountFramePartLinks(
        List<Guid> channelIds,
        InteractiveSearchParams parameters,
        ArchiveTypes archiveType,
        out List<FramePartLink> links);

    int FindNearestFramePartLink(
        Guid sampleObjId,
        Guid channelId,
        DateTime timeStamp,
        bool isInside,
        bool isUpperBorder,
        ArchiveTypes archiveType,
        out FramePartLink link);

    DateTime? GetFirstRecordTime();

    long GetTotalSize();

    bool TryGetServerInfo(bool isMain, ArchiveChannelType type, out ArchiveServerInfo serverInfo);

    long GetUsedSpace();
    long GetFreeSpace();
    long GetCapacity();
    
    int FindUnifiedLogEvents(FindUnifiedLogEventsOptions options, out List<IArchiveEventWithInitiator> events);

    int FindSpecialEvents(FindSpecialEventsOptions options, out List<IArchiveEvent> events);

    /// <summary>
    /// These flags are nullable, so each has a third state, null, besides true and false.
    /// </summary>
    bool? IsRecording { get; }
    bool? IsAvailable { get; }
    bool? IsHealthy { get; }

    ArchiveTypes GetSupportedArchiveTypes();
}

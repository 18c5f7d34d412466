/*
 * Query surface over one archive. Through ITimestamped it carries a validity flag and a timestamp,
 * and it exposes the archive handle and search options. It offers frame lookup, media readers,
 * frame-link and event searches, and storage figures. Several searches return an int and deliver
 * their data through out lists.
 */
#region

using System;
using System.Collections.Generic;
using Gardalor.Archiving;
using Gardalor.Archiving.InteractiveSearch;
using Gardalor.NewArchive;
using Gardalor.RealTimeFrameProviding;

#endregion

public interface IArchiveQuery : ITimestamped
{
    IArchiveHandle Archive { get; }


    SearchContext GetSearchContext();

    bool HasFrameAt(Guid uid, DateTime srcTimeUtc);

    IMediaReader<ArchiveFrameKey> CreateMediaReader(ArchiveFrameKey archivedFrame);
    ResolvedFrame ResolveFrame(FrameLocator type,ArchiveFrameKey archivedFrame);

    int FindFrameLinks(
        List<Guid> uidList,
        InteractiveSearchParams sp,
        ArchiveTypes outputArchiveManager,
        out List<FramePartLink> result);

    int CountFrameLinks(List<Guid> Uids, InteractiveSearchParams sp, ArchiveTypes archiveTypes, out List<FramePartLink> resultPartsLink);

    int GetFramePartLink(
        Guid cameraId,
        Guid reqestId,
        DateTime dateTimeUtc,
        bool preciseBeforeRequestedTime,
        bool previousFramePart,
        ArchiveTypes archiveImage,
        out FramePartLink link);


    /// <summary>
    /// The nullable return lets an implementation report that there is no last archived time.
    /// </summary>
    DateTime? GetLastArchivedTime();

    Int64 GetTotalBytes();

    /// <summary>
    /// Follows the Try pattern: the bool result tells whether info was filled.
    /// </summary>
    bool TryGetServerInfo(bool includeAlternative, ArchiveChannelType channelType, out ArchiveServerInfo info);

    long GetUsedSpace();
    long GetFreeSpace();

    long GetCapacity();

    int FindUnifiedLogEvents(FindUnifiedLogEventsOptions options, out List<Gardalor.RealTimeFrameProviding.IArchiveEventWithInitiator> events);

    int FindSpecialEvents(FindSpecialEventsOptions options, out List<Gardalor.RealTimeFrameProviding.IArchiveEvent> events);

    /// <summary>
    /// These three flags are nullable, so each can report a third value besides true and false.
    /// </summary>
    bool? IsOnline { get; }

    bool? IsLocked { get; }

    bool? IsEnabled { get; }

    ArchiveTypes GetArchiveType();

    SearchOptions Options { get; }
}

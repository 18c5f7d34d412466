/*
 * Storage contract extending IArchiveReadable that exposes archive info, frame availability by
 * file id and time, media readers, frame location, searches over channel lists, event lookups,
 * time bounds as ticks, and state flags.
 */
using System;
using System.Collections.Generic;
using Gardalor.Archiving;
using Gardalor.Archiving.InteractiveSearch;
using Gardalor.NewArchive;
using Gardalor.RealTimeFrameProviding;

public interface IArchiveStorage : IArchiveReadable
{
    IFrameLoader ArchiveSource { get; }

    ArchiveInfoData GetArchiveInfo();

    bool IsFrameAvailable(Guid fileId, DateTime writeTime);

    IMediaReader<FrameSource> CreateMediaReader(FrameSource fragmentInfo);

    FrameLocation LocateFrame(FrameQuery streamingRequest, FrameSource fragmentInfo);

    /// <summary>
    /// Both search methods return an int and hand their matches back through an out list, so
    /// callers read both results.
    /// </summary>
    int SearchFrameParts(List<Guid> channels, InteractiveSearchParams searchParams, ArchiveTypes archiveType, out List<FramePartLink> framePartLinks);

    int SearchFrameLinks(List<Guid> channels, InteractiveSearchParams searchParams, ArchiveTypes archiveType, out List<FramePartLink> framePartLinks);

    /// <summary>
    /// Looks for one link near the given time for a single archive and channel and hands it back
    /// via out.
    /// </summary>
    int FindNearestFrameLink(Guid archiveId, Guid channelId, DateTime time, bool isFindNext, bool isFindAudio, ArchiveTypes archiveType, out FramePartLink framePartLink);

    /// <summary>
    /// Nullable return, so callers must handle the case where no time is given.
    /// </summary>
    DateTime? GetLastFrameTime();

    long GetUsedSpace();

    bool TryGetServerInfo(bool isGroup, ArchiveChannelType channelType, out ArchiveServerInfo serverInfo);

    long GetOldestFrameTicks();

    long GetNewestFrameTicks();

    long GetRecordedDuration();

    int FindUnifiedLogEvents(FindUnifiedLogEventsOptions options, out List<IArchiveEventWithInitiator> events);

    int FindSpecialEvents(FindSpecialEventsOptions options, out List<IArchiveEvent> events);

    /// <summary>
    /// These three flags are nullable, so callers must treat null as a separate state, not as
    /// false.
    /// </summary>
    bool? IsRecording { get; }

    bool? IsPaused { get; }

    bool? IsLocked { get; }

    ArchiveTypes GetArchiveType();

    ArchiveStatistics Statistics { get; }
}

/*
 * Describes an archive server: search handles, recording checks, media readers, frame and
 * interactive searches, storage figures, channel info, event queries and recording and archive
 * state.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using Gardalor.Archiving;
using Gardalor.Archiving.InteractiveSearch;
using Gardalor.NewArchive;
using Gardalor.RealTimeFrameProviding;

public interface IArchiveServer : ITimestampedStatus
{
    IArchiveFrameReader Settings { get; }
    ArchiveSearchHandle CreateSearchHandle();
    bool HasRecordingAt(Guid channelId, DateTime time);
    IMediaReader<ArchiveMediaQuery> CreateMediaReader(ArchiveMediaQuery query);

    FramesResult GetFramesAt(FramesRequest request,
        ArchiveMediaQuery query);

    /// <summary>
    /// Both interactive searches return an int and hand their matches back through an out list of
    /// FramePartLink.
    /// </summary>
    int SearchInteractive(System.Collections.Generic.List<Guid> channelIds, InteractiveSearchParams searchParams,
        ArchiveTypes archiveTypes, out System.Collections.Generic.List<FramePartLink> results);

    int SearchInteractiveFiltered(System.Collections.Generic.List<Guid> channelIds, InteractiveSearchParams searchParams,
        ArchiveTypes archiveTypes, out System.Collections.Generic.List<FramePartLink> results);

    /// <summary>
    /// Like the searches, this returns an int, giving a single FramePartLink through out. The
    /// lookup is by server, channel and time in one direction.
    /// </summary>
    int FindFramePart(Guid serverId, Guid channelId, DateTime time, bool isVideo, bool isForward, ArchiveTypes archiveTypes,
        out FramePartLink framePart);

    DateTime? GetFirstTimestamp();
    long GetTotalSize();
    bool TryGetChannelInfo(bool refresh, ArchiveChannelType channelType, out ArchiveServerInfo info);
    long GetFreeSpace();
    long GetUsedSpace();
    long GetCapacity();

    /// <summary>
    /// Both event queries also return an int and fill an out list; the unified log query yields
    /// events that carry an initiator.
    /// </summary>
    int FindUnifiedLogEvents(FindUnifiedLogEventsOptions options, out List<IArchiveEventWithInitiator> events);
    int FindSpecialEvents(FindSpecialEventsOptions options, out List<IArchiveEvent> events);
    /// <summary>
    /// These are nullable bools, so an implementation can report the state as having no value.
    /// </summary>
    bool? IsRecording { get; }
    bool? IsArchiveEnabled { get; }
    bool? IsMotionOnly { get; }
    ArchiveTypes GetArchiveTypes();
    IArchiveEventSource EventSource { get; }
}

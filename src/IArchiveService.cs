/*
 * Central archive contract: channel frame loading, media readers, frame locators, interactive
 * frame searches, storage space figures, event queries and playback state. Search and event
 * methods return an int and hand their results back through out parameters, so callers read the
 * list or frame only after the call returns. Both the search methods and FindFrame take an
 * ArchiveTypes value that names which archive kind is queried.
 */
using System;
using System.Collections.Generic;
using Gardalor.Archiving;
using Gardalor.Archiving.InteractiveSearch;
using Gardalor.NewArchive;
using Gardalor.RealTimeFrameProviding;

public interface IArchiveService : IArchiveServiceBase
{
    IArchiveFrameLoader Channels { get; }
    ArchiveDescriptor GetArchiveDescriptor();
    bool IsArchiveAvailable(Guid channelId, DateTime time);
    IMediaReader<MediaSource> GetMediaReader(MediaSource source);
    IFrameLocator GetFrameLocator(FrameLocatorParams parameters, MediaSource source);
    int FindFramesByInterval(List<Guid> channelIds, InteractiveSearchParams searchParams, ArchiveTypes archiveType, out List<FramePartLink> frames);
    int CountFrames(List<Guid> channelIds, InteractiveSearchParams searchParams, ArchiveTypes archiveType, out List<FramePartLink> frames);
    /// <summary>
    /// Looks up a single frame for one object around the given time, steered by the forward and
    /// exact flags, with the match returned through frame.
    /// </summary>
    int FindFrame(Guid channelId, Guid objectId, DateTime time, bool forward, bool exact, ArchiveTypes archiveType, out FramePartLink frame);
    DateTime? GetFirstFrameTime();
    long GetTotalSize();
    bool TryGetServerInfo(bool refresh, ArchiveChannelType channelType, out ArchiveServerInfo serverInfo);
    long GetFreeSpace();
    long GetUsedSpace();
    long GetCapacity();
    int FindUnifiedLogEvents(FindUnifiedLogEventsOptions options, out List<IArchiveEventWithInitiator> events);
    int FindSpecialEvents(FindSpecialEventsOptions options, out List<IArchiveEvent> events);
    /// <summary>
    /// These three state flags are nullable, so an implementation can answer null instead of true
    /// or false.
    /// </summary>
    bool? IsRecording { get; }
    bool? IsPlaying { get; }
    bool? IsPaused { get; }
    ArchiveTypes GetArchiveType();
    IArchiveSettings Settings { get; }
}

/*
 * Contract for querying one archive: its catalog and type, presence checks at a time, media
 * readers, frame-part link lookups, event searches, capacity figures and playback flags. It also
 * exposes a status snapshot through IStatusSnapshot.
 */
using System;
using System.Collections.Generic;

using Gardalor.Archiving;
using Gardalor.Archiving.InteractiveSearch;
using Gardalor.NewArchive;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor
{
    public interface IArchiveReaderService : IStatusSnapshot
    {
        IArchiveFrameLoader Status { get; }

        ArchiveCatalog GetArchiveInfo();

        bool HasArchiveAt(Guid channelId, DateTime time);
        IMediaReader<ArchiveIdentity> CreateMediaReader(ArchiveIdentity frame);

        ArchiveRecordLocation SearchArchive(ArchiveChannelKey criteria, ArchiveIdentity frame);
        /// <summary>
        /// The Find methods return an int and deliver their results through out parameters.
        /// </summary>
        int FindFramePartLinks(List<Guid> channelIds, InteractiveSearchParams searchParams, ArchiveTypes archiveType, out List<FramePartLink> links);
        int FindFramePartLinksByChannel(List<Guid> channelIds, InteractiveSearchParams searchParams, ArchiveTypes archiveType, out List<FramePartLink> links);
        /// <summary>
        /// Looks up a single link by server, channel and time, with direction, stream kind and
        /// archive type.
        /// </summary>
        int FindFramePartLink(Guid serverId, Guid channelId, DateTime time, bool isVideo, bool forward, ArchiveTypes archiveType, out FramePartLink link);
        DateTime? GetArchiveStartTime();
        long GetArchiveSize();
        /// <summary>
        /// Result comes back through the out parameter. The bool return reports whether it was
        /// obtained, and refresh is chosen by the caller.
        /// </summary>
        bool TryGetServerInfo(bool refresh, ArchiveChannelType channelType, out ArchiveServerInfo info);
        /// <summary>
        /// Total, used and free space are returned as separate long values.
        /// </summary>
        long GetTotalSpace();
        long GetUsedSpace();
        long GetFreeSpace();

        int FindUnifiedLogEvents(FindUnifiedLogEventsOptions options, out List<IArchiveEventWithInitiator> events);

        int FindSpecialEvents(FindSpecialEventsOptions options, out List<IArchiveEvent> events);

        /// <summary>
        /// Nullable flags, so null can mean an unknown state that is distinct from false.
        /// </summary>
        bool? IsRecording { get; }
        bool? IsPlaying { get; }
        bool? IsPaused { get; }

        ArchiveTypes GetArchiveType();
        ArchiveWriteStatistics Cursor { get; }
    }
}

/*
 * Contract for an archive store that also implements IFrameTimeInfo. It combines catalog and
 * presence queries, reader and cursor creation, frame-part and event searches, space figures and
 * state flags. The search, count and find methods share one shape: an int return plus results
 * through an out parameter, so a caller must read both. Total, used, free and reserved sizes come
 * back as 64-bit values.
 */
using System;
using System.Collections.Generic;
using Gardalor.Archiving;
using Gardalor.Archiving.InteractiveSearch;
using Gardalor.NewArchive;
using Gardalor.RealTimeFrameProviding;

public interface IArchiveStorage : IFrameTimeInfo
{
	IFrameLoader Status { get; }
	ArchiveCatalog GetArchiveSummary();
	bool HasArchiveAt(Guid channelId, DateTime time);
	IMediaReader<ArchiveMediaKey> OpenReader(ArchiveMediaKey archiveId);
	IArchiveCursor OpenCursor(ArchiveChannelKey query, ArchiveMediaKey archiveId);
	int SearchFrameParts(List<Guid> channelIds, InteractiveSearchParams searchParams, ArchiveTypes archiveType, out List<FramePartLink> links);
	int CountFrameParts(List<Guid> channelIds, InteractiveSearchParams searchParams, ArchiveTypes archiveType, out List<FramePartLink> links);
	int FindFramePart(Guid channelId, Guid sourceId, DateTime time, bool forward, bool exact, ArchiveTypes archiveType, out FramePartLink link);
	DateTime? GetFirstArchivedTime();
	long GetTotalSize();
	bool TryGetServerInfo(bool isWorkingStatusPrimary, ArchiveChannelType channelType, out ArchiveServerInfo status);
	long GetUsedSpace();
	long GetFreeSpace();
	long GetReservedSpace();
	int FindUnifiedLogEvents(FindUnifiedLogEventsOptions options, out List<IArchiveEventWithInitiator> events);
	int FindSpecialEvents(FindSpecialEventsOptions options, out List<IArchiveEvent> events);
	/// <summary>
	/// Null leaves the recording state open rather than true or false; IsLocked and IsOverwriting
	/// work the same way.
	/// </summary>
	bool? IsRecording { get; }
	bool? IsLocked { get; }
	bool? IsOverwriting { get; }
	ArchiveTypes GetArchiveType();
}

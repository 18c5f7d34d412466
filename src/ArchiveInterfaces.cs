/*
 * Declares the contracts for reading recorded media: position lookup and frame reads per channel,
 * a cursor that walks frame batches over a time range, a storage object that reports space, state
 * and search results, and factories for synchronizers and frame receivers. Positions move between
 * calls: FindPos yields an ArchivePos that FindPosRelative and TryReadFrame accept. In the same
 * way, the FrameBatch values that the cursor returns from FindNext or GetCurrentPosition are what
 * Seek and Mark take back. Several search methods return an int and hand their results through an
 * out list.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Gardalor;
using Gardalor.Archiving;
using Gardalor.Archiving.InteractiveSearch;
using Gardalor.Config;
using Gardalor.ConfigProviding.Requests.Server.ArchiveInfo;
using Gardalor.NewArchive;
using Gardalor.RealTimeFrameProviding;

/// <summary>
/// Every lookup is keyed by a channel id together with a video flag, and positions travel between
/// its members as ArchivePos values.
/// </summary>
public interface IArchiveReader : IDisposable, IClosableResource
{
    ArchivePos FindPos(Guid channelId, bool isVideo, DateTime time, bool forward);

    /// <summary>
    /// Starts from an ArchivePos obtained earlier, for example from FindPos, rather than from a
    /// time.
    /// </summary>
    ArchivePos FindPosRelative(Guid channelId, bool isVideo, ArchivePos pos, bool forward, bool keyFrame);

    /// <summary>
    /// randomRead defaults to true, so a caller wanting the other read mode must pass false
    /// explicitly.
    /// </summary>
    FrameRef TryReadFrame(Guid channelId, bool isVideo, ArchivePos framePos, bool randomRead = true);
}

/// <summary>
/// Stateful cursor: Reset, SeekTo and SetRange change where it stands, and the FrameBatch values it
/// hands out can be given back to Seek or Mark.
/// </summary>
public interface IArchiveCursor : IDisposable
{
    void Reset();

    FrameBatch GetCurrentPosition();

    void Seek(FrameBatch batch);

    void Mark(FrameBatch batch);

    void SeekTo(DateTime time);

    void SetRange(DateTime from, DateTime to);

    /// <summary>
    /// Every argument after channelId is optional, so a short call searches with
    /// SearchTypes.Nearest, no target time, and exactMatch, ignoreGaps and readAhead all false.
    /// </summary>
    FrameBatch FindNext(bool isForward, double speed, bool keyFramesOnly, bool includeSound, int maxFrames, int maxSize, Guid channelId, SearchTypes searchType = SearchTypes.Nearest, DateTime? time = null, bool exactMatch = false, bool ignoreGaps = false, bool readAhead = false);
}

/// <summary>
/// IsRecording, IsReplicating and IsReadOnly are nullable, so null is a third state that callers
/// must handle apart from true and false.
/// </summary>
public interface IArchiveStorage : IStampedItem
{
    IFrameLoader Archives { get; }

    IArchiveInfo GetArchiveInfo();

    bool HasArchiveAt(Guid channelId, DateTime time);

    IMediaReader<IMediaItem> CreateMediaReader(IMediaItem mediaItem);

    IStreamReader2 OpenFrameStream(IStreamSource source, IMediaItem mediaItem);

    /// <summary>
    /// FindInteractiveLinks and CountInteractiveLinks share one signature, including the out list,
    /// so even the counting call fills a list for the caller.
    /// </summary>
    int FindInteractiveLinks(List<Guid> channelIds, InteractiveSearchParams searchParams, ArchiveTypes archiveType, out List<FramePartLink> links);

    int CountInteractiveLinks(List<Guid> channelIds, InteractiveSearchParams searchParams, ArchiveTypes archiveType, out List<FramePartLink> links);

    /// <summary>
    /// Single-result form of the link search: one FramePartLink comes back through the out
    /// parameter, next to the int result.
    /// </summary>
    int FindNearestFramePart(Guid channelId, Guid sourceId, DateTime time, bool forward, bool exact, ArchiveTypes archiveType, out FramePartLink link);

    /// <summary>
    /// Returns a nullable DateTime, so callers must handle null.
    /// </summary>
    DateTime? GetLastArchiveTime();

    long GetArchiveSize();

    /// <summary>
    /// Try-style lookup that returns a bool and an out ArchiveServerInfo, selected by locality and
    /// archive channel type.
    /// </summary>
    bool TryGetArchiveServer(bool isLocal, ArchiveChannelType channelType, out ArchiveServerInfo serverInfo);

    long GetUsedSpace();

    long GetTotalSpace();

    long GetAvailableSpace();

    int FindUnifiedLogEvents(FindUnifiedLogEventsOptions options, out List<IArchiveEventWithInitiator> events);

    int FindSpecialEvents(FindSpecialEventsOptions options, out List<IArchiveEvent> events);

    bool? IsRecording { get; }

    bool? IsReplicating { get; }

    bool? IsReadOnly { get; }

    ArchiveTypes GetArchiveType();

    IArchiveStatistics Statistics { get; }
}

public interface IMediaArchive
{
    IMediaReader<IMediaItem> OpenMediaReader(IMediaItem mediaItem, bool readOnly);

    IArchiveInfo GetArchiveInfo();
}

public interface IArchiveEventsProvider : IService
{
    IArchiveEventsReader GetEventsReader();
}


public interface IArchiveSynchronizerFactory
{
    IRealtimeVideoSink CreateLocalSynchronizer(Guid channelId, IFrameBuffer archiveFramesWriterStream);

    /// <summary>
    /// Takes the same channel and frame buffer as the local form, plus an archive type and a
    /// ReplicationSheduler.
    /// </summary>
    IRealtimeVideoSink CreateExternalReplicationArchiveSynchronizer(Guid chanelId, IFrameBuffer archiveFramesWriterStream, ArchiveTypes archiveType, ReplicationSheduler replicationSheduler);
}


public interface IFramesReceiverFactory : IService
{
    /// <summary>
    /// user and forceServerUrl default to null, so the shortest call passes only the receiver
    /// parameters, a distributor and the video buffer limit.
    /// </summary>
    IFramesReceiver GetFramesReceiver(ArchiveFramesReceiverParams receiverParams, IFramesDistributor framesDistributor, int maxBufferedVideoFrames, User user = null, string forceServerUrl = null);

    IFragmentsReceiver CreateFragmentsReceiver(AuthInfo authInfo);
}

public interface IFramesReceiverFactoryProvider
{
    /// <summary>
    /// The default factory is passed in, so an implementation can return it when the record source
    /// needs no other factory.
    /// </summary>
    IFramesReceiverFactory ResolveFramesReceiverFactory(IRecordSource source, IFramesReceiverFactory defaultFactory);
}

public interface IFragmentsReceiver
{
    List<VideoFragment> GetOriginalFragments(Guid srcId, DateTime fromTime, DateTime toTime, int maxObjectsNum, AuthInfo authInfo);
}

public interface ISimilarObjectFinder
{
    List<int> FindSimilarObjectsIndexes(IAbstractIndex abstractIndex, List<Guid> searchChannels);
}

/// <summary>
/// The handler receives a sample link plus two separate lists, the candidate objects and the
/// selected ones.
/// </summary>
public delegate void FramePartSelectionHandler(FramePartLink sample, List<FramePartLink> objects, List<FramePartLink> selected);

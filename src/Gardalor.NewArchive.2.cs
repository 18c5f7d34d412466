/*
 * Declares archive-side service contracts: a path registry, a host that creates and drives
 * per-channel analysers, search and cursor navigation over archived data, frame lookup by channel
 * and time, and low-level frame reading by FrameLink. IArchiveCursor extends IArchiveSearch with
 * playback. IArchiveFrameReader hands back frames and their links as separate out arrays.
 */
using System;
using Gardalor;

public interface IPathRegistry : IService
{
    void Register(string aPath);
    bool IsRegistered(string aPath);
}

public interface IAnalysisHost : IService, IChannelAnalyserHolder
{
    void SetRunning(bool onlyWhenNeed);
    void InitializeAnalysersFabric(ICoreEventRecorder archiveWriter, IReplicationSynchronizerFactory archiveSynchronizing, Gardalor.ConfigProviding.IReplicationArchiveProvider replicationArchiveProvider);
    IChannelAnalyser CreateAndAddChannelAnalyser(Guid channelId, Gardalor.RealTimeFrameProviding.ServerEventReceiver serverEventReceiver, Gardalor.Config.ChannelInServerType channelType);

    void StartAnalysis();
    void StopAnalysis();
    void PauseAnalysis();
    void ResumeAnalysis();
    void SetCount(int count);
    void RemoveChannel(Guid streamId);
    void StartChannel(Guid streamId);
    void StopChannel(Guid channelId);
    void RestartChannel(Guid channelId);
    void ClearAllChannels();
    void FlushAll();
    void DisposeAnalysers();
}



public interface IArchiveSearch : IDisposable
{
    void Reset();
    ArchiveDataItem GetCurrentPosition();
    void SeekToPosition(ArchiveDataItem archiveResult);
    void MoveToPosition(ArchiveDataItem archiveResult);
    void SeekToTime(DateTime time);
    void GetFragmentsInRange(DateTime startTime, DateTime endTime);
    /// <summary>
    /// Only the first seven arguments are required. Omitted ones default to a Nearest search with
    /// no fixed time, and no event, motion or frames-and-audio-only update.
    /// </summary>
    ArchiveDataItem Search(bool forward, double speed, bool isOnlyI, bool isDependencies, int offset, int framesCount, Guid channelId, Gardalor.NewArchive.SearchTypes searchType = Gardalor.NewArchive.SearchTypes.Nearest, DateTime? time = null, bool needUpdateEvents = false, bool needUpdateMotions = false, bool forceUpdateOnlyFramesAndAudio = false);
}

/// <summary>
/// Inherits IArchiveSearch, so a cursor can be positioned with Search or SeekToTime and then driven
/// with Play, Pause, HasNext and HasPrevious.
/// </summary>
internal interface IArchiveCursor : IDisposable, IArchiveSearch
{
    bool IsAtEnd();
    void Play(double? speed = null);
    void Pause();
    bool HasNext();
    bool HasPrevious();
}

public interface IArchiveLookup : IService
{
    bool TryGetArchive(Guid channelId, out IFrameImage el);
    bool TryGetArchiveAt(Guid channelId, DateTime time, out IFrameImage el, out DateTime lineTime);
    bool TryFindArchive(Guid channelId, DateTime time, out IFrameImage el);
}

public interface IArchiveFrameReader
{
    int LoadFrames(Gardalor.Archiving.FrameLink link, int offset, int framesNum, bool forward, bool isCanSkip, double speed, bool isOnlyI, out Gardalor.RealTimeFrameProviding.RawFrameWrapper[] frames, out Gardalor.Archiving.FrameLink[] linksReadArchiveDataHeader);
    Gardalor.Archiving.FrameLink FindNextLink(Gardalor.Archiving.FrameLink currentLink, FrameTypes frameType, bool forward, bool canUsePassiveFrames);
    /// <summary>
    /// Takes a previous load's frames and links as input, with the same array types as its own out
    /// results, so one call's outputs can be passed into the next call.
    /// </summary>
    int LoadFramesWithDepends(Gardalor.Archiving.FrameLink link, int offset, int framesNum, bool forward, Gardalor.RealTimeFrameProviding.RawFrameWrapper[] prevFrames, Gardalor.Archiving.FrameLink[] prevLinks, bool isLoadOnlyI, out int pos, out Gardalor.RealTimeFrameProviding.RawFrameWrapper[] frames, out Gardalor.Archiving.FrameLink[] links);
    /// <summary>
    /// canUsePassiveFrames is a nullable bool here, unlike in FindNextLink, so callers can also
    /// pass an unset third state.
    /// </summary>
    Gardalor.Archiving.FrameLink FindLink(Guid channelId, DateTime time, bool? canUsePassiveFrames, FrameTypes frameType);

    System.Collections.Generic.List<Gardalor.Archiving.FrameLink> FindLinks(Guid channelId, DateTime time, bool forward, int linksCount, FrameTypes frameType);
    int GetFragments(Guid channelId, DateTime startTime, DateTime endTime, int fragmentsCount, out Gardalor.Archiving.VideoFragment[] result);
    long GetTotalSize();
}

/*
 * Declares a service that also answers item-state queries and manages channel analysers keyed by
 * channel Guid, along with recording and frame-rate settings.
 */
using Gardalor;
using Gardalor.Config;
using Gardalor.ConfigProviding;
using Gardalor.RealTimeFrameProviding;
using System;

public interface IMacroscopService : IService, IItemStateQuery
{
    void SetRecordingEnabled(bool enabled);

    /// <summary>
    /// Receives the event archive writer, the synchronizer factory and the replication archive
    /// provider in one call.
    /// </summary>
    void InitializeAnalysersFabric(IEventArchiveWriter archiveWriter, IArchiveSynchronizerFactory archiveSynchronizing, IReplicationArchiveProvider replicationArchiveProvider);

    /// <summary>
    /// Returns the analyser it creates, which takes the channel's ServerEventReceiver and type
    /// along with the id.
    /// </summary>
    ChannelAnalyser CreateAndAddChannelAnalyser(Guid channelId, ServerEventReceiver serverEventReceiver, ChannelInServerType channelType);

    void ResetAnalysers();

    void StopReceiveEvents();

    void FlushAnalysers();

    void ClearAnalysers();

    void SetFrameRate(int value);

    /// <summary>
    /// The single-channel remove, start, stop and pause calls take only the channel Guid.
    /// </summary>
    void RemoveChannelAnalyser(Guid channelId);

    void StartChannelAnalyser(Guid channelId);

    void StopChannelAnalyser(Guid channelId);

    void PauseChannelAnalyser(Guid channelId);

    void RestartAnalysers();

    void DisposeAnalysers();

    void ReloadAnalysers();
}

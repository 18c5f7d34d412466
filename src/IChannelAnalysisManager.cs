/*
 * Extends the analyser registry with the operations that change it. These set up the analyser
 * factory with an archive writer, synchronizer and replication provider, and add analysers per
 * channel. They also start, stop, pause, resume, remove, dispose, reload and restart analysers,
 * cap their number and disconnect frame sources.
 */
using System;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.ConfigProviding;
using Config = Gardalor.Config;

// ReSharper disable once CheckNamespace
// ReSharper disable once InconsistentNaming
public interface IChannelAnalysisManager : IService, IAnalyserRegistry
{
	void SetEnabled(bool force);

	void InitializeAnalysersFabric(IEventArchiveWriter archiveWriter,
		IArchiveSynchronizer archiveSynchronizing, 
		IReplicationArchiveProvider replicationArchiveProvider);

	IChannelAnalyser CreateAndAddChannelAnalyser(Guid channelId,
		Gardalor.RealTimeFrameProviding.ServerEventReceiver serverEventReceiver, Config.ChannelInServerType channelType);

	void ClearAnalysers();

	void StartAll();

	void StopAll();

	void Refresh();

	void SetMaxAnalysers(int maxCount);

	void RemoveChannelAnalyser(Guid channelId);

	void PauseChannelAnalyser(Guid channelId);

	void ResumeChannelAnalyser(Guid channelId);

	void DisposeChannelAnalyser(Guid channelId);

	void ReloadAnalysers();

	void RestartAnalysers();

	void DisconnectFrameSources();
}

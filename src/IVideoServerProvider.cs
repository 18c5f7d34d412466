/*
 * Declares access to a video server: its settings, state, problems, licensing, replication, drive
 * SMART data, and real-time camera and event channels. It also covers the lifecycle calls that
 * initialize, reload, refresh, save state and stop the server. Several members are marked
 * Obsolete, and their messages point callers to replacement services that new code should use
 * instead.
 */
using System;
using System.Collections.Generic;

using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;

public interface IVideoServerProvider
{
	/// <summary>
	/// Obsolete members still compile but raise warnings at call sites. Removing one breaks any
	/// caller that has not moved to the named replacement.
	/// </summary>
	[ Obsolete( "Используйте сервис IVideoServerProvider.GetServerSettings()" ) ] ServerSettings ServerSettings { get; }
	[ Obsolete( "Используйте сервис IVideoServerProvider.GetArchiveReader()" ) ] IArchiveReader GetLegacyArchiveReader();
	[ Obsolete( "Используйте сервис IVideoServerProvider.ApplyServerSettings()" ) ] void SetNewServerSettings( ServerSettings settings );
	[ Obsolete( "Используйте сервис IVideoServerProvider.GetServerId()" ) ] Guid ServerId { get; }
	[ Obsolete( "Используйте сервис IVideoServerProvider.GetServerNetworkSettings()" ) ]
	ActivationContext LegacyNetworkSettings { get; }
	[ Obsolete( "Используйте сервис IVideoServerProvider.GetServerState()" ) ] ServerStates ServerState { get; }
	bool IsOnline { get; }
	string ServerHostName { get; }
	string ServerDisplayName { get; }
	IncorrectConfigProblem ConfigProblem { get; }
	SubSystemStates SubSystemStates { get; }
	ServerProblems ServerIssues { get; }
	DateTime StartupTime { get; }
	void RefreshState();
	bool IsStartupComplete();
	void ReloadConfiguration();
	ServerStateSaveable GetServerStateSaveable( ServerStateAccess access );
	void SaveServerState();
	[ Obsolete( "Используйте сервис IVideoServerProvider.GetTotalLicParams()" ) ] LicParams LicenseParameters { get; }
	List<DriveHardwareSmartInfo> DriveSmartInfos { get; set; }
	bool IsReplicationServer { get; }
	ReplicationInfo GetReplicationInfo();

	/// <summary>
	/// The setter is public, so any holder of this interface can raise or clear the restart flag.
	/// </summary>
	bool IsRestartRequired { get; set; }

	IConfigWatcher GetServerStatistics();
	/// <summary>
	/// ConfigLock and StateLock are exposed as objects that callers can lock on. The interface does
	/// not state which members require holding them.
	/// </summary>
	object ConfigLock { get; }
	object StateLock { get; }

	[ Obsolete( "Используйте сервис ICoreEventsDistributor.DistributeCoreEvent()" ) ] void DistributeCoreEvent( CoreEvent coreEvent );
	IRealTimeSystemEventsChannel ServerRealTimeSystemEventsChannel { get; }
	RealTimeCameraChannel GetServerRealTimeCameraChannel( Guid channelId );
	RealTimeCameraChannel GetServerRealTimeCameraChannel( Guid channelId, int num );
	IEnumerable<RealTimeCameraChannel> GetServerRealtimeCameraChannels();
	bool HasRealTimeChannel( Guid siteid );
	void Initialize();
	bool IsServerStopped();
	void Stop();
	bool WhiteSaverRecording { get; set; }
	object ServerContext { get; }
}

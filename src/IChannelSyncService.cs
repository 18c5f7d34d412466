/*
 * Service that tracks channel configuration changes for this server and for replication, raising
 * an event for each kind and exposing lists of changed, attached and disabled channels. Syncing is
 * driven through start, stop, reset, reload and apply calls.
 */
using System;
using System.Collections.Generic;

public interface IChannelSyncService : Gardalor.IService
{
	event Action ChannelsChanged;
	event Action ReplicationChannelsChanged;
	bool IsReplicationEnabled { get; }
	bool IsSyncPaused { get; set; }
	IList<Gardalor.Config.SecChannel> ChangedChannels { get; }
	IList<Gardalor.Config.SecChannel> ChangedReplicationChannels { get; }
	IList<Gardalor.Config.SecChannel> ChangedVideoAnalystChannels { get; }
	object SyncState { get; }
	IList<Gardalor.Config.SecChannel> ChannelsAttachedToThisServer { get; }
	IList<Gardalor.Config.SecChannel> ReplicationChannelsAttachedToThisServer { get; }
	/// <summary>
	/// Unlike the other channel lists, this one is exposed read-only.
	/// </summary>
	IReadOnlyList<Gardalor.Config.SecChannel> DisabledChannelsAttachedToThisServer { get; }
	void ApplyChanges();
	void ReloadChannels();
	void ResetSync();
	void StartSync();
	void StopSync();
}

/*
 * Service over the set of security channels. It exposes the channels attached to this server as
 * three lists (regular, replication and disabled) and keeps separate change lists for regular,
 * replication and video-analyst channels. Change tracking can be switched on or off. Callers can
 * reload, save, reset or apply changes and refresh the attached lists, and the service raises
 * separate events for channel and replication-channel changes.
 */
using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.Config;

public interface IChannelRegistry : IService
{
    event Action ChannelsChanged;
    event Action ReplicationChannelsChanged;
    bool HasPendingChanges { get; }
    bool IsChangeTrackingEnabled { get; set; }
    IList<SecChannel> ChangedChannels { get; }
    IList<SecChannel> ChangedReplicationChannels { get; }
    IList<SecChannel> ChangedVideoAnalystChannels { get; }
    object ChannelSource { get; }
    IList<SecChannel> ChannelsAttachedToThisServer { get; }
    IList<SecChannel> ReplicationChannelsAttachedToThisServer { get; }
    IReadOnlyList<SecChannel> DisabledChannelsAttachedToThisServer { get; }
    void ReloadChannels();
    void SaveChannels();
    void ResetChannels();
    void ApplyChannelChanges();
    void RefreshAttachedChannels();
}

/*
 * For a channel Guid, gives the replication frame source, its ReplicationSheduler and an external
 * balancer Guid.
 */
using Gardalor.Config;
using System;

namespace Gardalor.ConfigProviding
{
    public interface IReplicationArchiveProvider
    {
        IRawFrameSource      GetReplicationArchiveFramesReceiver(Guid channelId);
        ReplicationSheduler  GetReplicationSheduler(Guid channelId);
        Guid                 GetExternalBalancerId(Guid channelId);
    }
}

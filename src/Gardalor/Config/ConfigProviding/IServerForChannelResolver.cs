/*
 * Finds SecServer objects three ways by channel Guid (plain, reserving and replication) and once
 * directly by server Guid.
 */
using Gardalor.ClientServer;
using System;

namespace Gardalor.Config.ConfigProviding
{
    public interface IServerForChannelResolver : IService
    {
        SecServer FindServerByChannel(Guid channelId);
        SecServer FindReservingServerByChannel(Guid channelId);
        SecServer FindReplicationServerByChannel(Guid channelId);
        SecServer FindServer(Guid serverId);
    }
}

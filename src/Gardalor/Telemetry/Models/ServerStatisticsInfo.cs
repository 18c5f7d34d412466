/*
 * Builds server statistics from a CommonConfig. The constructor copies the configured server count
 * and then walks config.Servers once, collecting each server id and adding up replication
 * channels, reserved channels and replication servers.
 */
using System;
using System.Collections.Generic;
using Gardalor.Config;

namespace Gardalor.Telemetry.Models
{
    [GardalorSerializable]
    [Serializable]
    internal class ServerStatisticsInfo
    {
        public ServerStatisticsInfo(CommonConfig config)
        {
            // ServersCount is read from config.ServersCount; it is not derived from the loop over
            // config.Servers.
            ServersCount = config.ServersCount;
            FillServersStatistics(config);
        }

        public int ServersCount { get; }
        public List<Guid> ServerIds { get; private set; }
        public int ReplicationChannelsCount { get; private set; }
        public int ReservedChannelsCount { get; private set; }
        public int ReplicationServersCount { get; private set; }

        private void FillServersStatistics(CommonConfig config)
        {
            var servers = config.Servers;
            // The counters start at zero, and the loop only increments them.
            ServerIds = new List<Guid>();

            foreach (var server in servers)
            {
                var serverId = server.Id;

                ServerIds.Add(serverId);

                // Channel counts add up across servers. For example, servers with 3 and 2
                // replication channels give ReplicationChannelsCount 5.
                var replicationChannels = config.GetReplicationChannels(serverId).Count;

                var reservedChannels = config.GetServerReservedChannels(serverId).Count;

                ReplicationChannelsCount += replicationChannels;

                ReservedChannelsCount += reservedChannels;

                if (server.IsReplicationServer)
                {
                    ReplicationServersCount++;
                }
            }
        }
    }
}

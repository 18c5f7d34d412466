/*
 * Top of the monitoring hierarchy: a system id and its server list, with the list stored by
 * reference as given.
 */
using System;
using System.Collections.Generic;
using Gardalor.Network;

namespace Gardalor.Monitoring
{
    [Serializable]
    [GardalorSerializable]
    public class MonitoringStructureInfo
    {
        /// <summary>
        /// Defaults for reaching the monitoring web server, port 8889 over HTTP; nothing in this
        /// class reads them.
        /// </summary>
        public const int DefaultMonitoringWebServerPort = 8889;
        public const NetworkProtocol DefaultConnectionProtocol = NetworkProtocol.Http;

        public MonitoringStructureInfo(Guid systemId, List<MonitoringServerInfo> servers)
        {
            SystemId = systemId;
            Servers = servers;
        }

        public Guid SystemId { get; }
        public List<MonitoringServerInfo> Servers { get; }
    }
}

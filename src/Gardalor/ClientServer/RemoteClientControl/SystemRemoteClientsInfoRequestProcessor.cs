using System.Collections.Generic;
using Gardalor.ConfigProviding;

namespace Gardalor.ClientServer.RemoteClientControl
{
    /// <summary>
    /// Отдает подключенных к системе клиентов: this server's client connections
    /// (IRemoteClientManager) as its mobile and web clients; the desktop clients' monitor layouts
    /// are not kept on this server, so none is listed as one.
    /// </summary>
    [RequestProcessorRegInfo(NeedAuth = true, NeedLicense = true)]
    public class SystemRemoteClientsInfoRequestProcessor : SingleObjectRequestProcessor<SystemRemoteClientsInfoRequest, SystemRemoteClientsInfo>
    {
        private readonly IRemoteClientManager _remoteClients;

        public SystemRemoteClientsInfoRequestProcessor(IRemoteClientManager remoteClients)
        {
            _remoteClients = remoteClients;
        }

        public override string ToString()
        {
            return "SystemRemoteClientsInfoRequestProcessor";
        }

        protected override SystemRemoteClientsInfo ProcessAndGetResult(SystemRemoteClientsInfoRequest request)
        {
            var thisServer = new ServerRemoteClientsInfo(new SingleServerConfigReader().TryGetServerId(),
                new List<RemoteClientInfo>(), _remoteClients.GetRemoteConnections());
            return new SystemRemoteClientsInfo(new List<ServerRemoteClientsInfo> { thisServer });
        }
    }
}

/*
 * Reads a single server's config pieces. Most TryGet methods return the value directly, while
 * TryGetActionConfig reports success as a bool and passes the ActionConfig through out.
 */
using Gardalor.ClientServer;
using Gardalor.Config;
using System;

namespace Gardalor.ConfigProviding
{
    public interface ISingleServerConfigReader : IService
    {
        SingleServerConfig  TryGetSingleServerConfig();
        Guid                TryGetServerId();
        ServerSettings      TryGetServerSettings();
        ServerEndpoint      GetPortSettings();
        bool                TryGetActionConfig(out ActionConfig actionConfig);
    }
}

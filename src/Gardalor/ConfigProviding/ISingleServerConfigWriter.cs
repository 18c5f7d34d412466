/*
 * Service contract for saving a single server's configuration and its server settings, and for
 * producing a new server id and new server settings.
 */
using System;

using Gardalor.Config;


namespace Gardalor.ConfigProviding
{
	public interface ISingleServerConfigWriter : IService
	{
        void SaveSingleServerConfig(SingleServerConfig singleServerConfig);
        void SaveServerSettings(ServerSettings serverSettings);

        Guid GenerateNewServerId();
        ServerSettings GenerateNewServerSettings();
    }
}

/*
 * Two contracts: one checks server availability and display names, the other looks up server info,
 * including by URL.
 */
using Gardalor.ClientServer;

internal interface IServerInfoValidator
{
    bool IsServerAvailable(ServerInfo serverInfo);
    string GetServerDisplayName(ServerInfo serverInfo);
}

public interface IClientProductAwareServersCollection
{
    ServerInfoEx GetServerInfoEx(string url);
    ServerInfo GetServerInfo();
}

/*
 * Gets extended server info for a server URL and plain server info.
 */
using Gardalor.ClientServer;

public interface IServerInfoResolver
{
    ServerInfoEx GetServerInfoEx(string serverUrl);
    ServerInfo GetServerInfo();
}

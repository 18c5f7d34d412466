/*
 * Fetches extended server info by name, or info about the local server.
 */
using Gardalor.ClientServer;

public interface IServerInfoProvider2
{
    ServerInfoEx GetServerInfoEx(string name);
    ServerInfo GetLocalServerInfo();
}

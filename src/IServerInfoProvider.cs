/*
 * Gets extended server info for an address, or info about the local server.
 */
using Gardalor.ClientServer;

public interface IServerInfoProvider
{
	ServerInfoEx GetServerInfoEx(string serverAddress);
	ServerInfo GetLocalServerInfo();
}

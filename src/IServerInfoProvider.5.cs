/*
 * Provides server info: the extended form for a given address, or the basic form.
 */
using Gardalor.ClientServer;

public interface IServerInfoProvider
{
    ServerInfoEx GetServerInfoEx(string address);
    ServerInfo GetServerInfo();
}

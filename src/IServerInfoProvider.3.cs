/// <summary>
/// Gets extended server info for a given address, or plain server info.
/// </summary>
public interface IServerInfoProvider
{
    Gardalor.ClientServer.ServerInfoEx GetServerInfoEx(string address);
    Gardalor.ClientServer.ServerInfo GetServerInfo();
}

using Gardalor.ClientServer;

/// <summary>
/// Gives server info by URL and for the local server.
/// </summary>
public interface IServerInfoProvider
{
    /// <summary> Предоставляет информацию о сервере по URL. </summary>
    ServerInfoEx GetServerInfoByName(string url);
    ServerInfo GetLocalServerInfo();
}

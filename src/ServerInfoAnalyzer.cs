using Gardalor.ClientServer;

/// <summary>
/// Обертка для класса с анализом состояния архивов сервера
/// </summary>
internal sealed class ServerInfoAnalyzer : IServerInfoFilter
{
    public bool IsCompatible(ServerInfo serverInfo)
    {
        // True means the server archives have errors.
        return ServerStatusFormatter.HasErrors(serverInfo);
    }

    public string GetFilterName(ServerInfo serverInfo)
    {
        return ServerStatusFormatter.BuildArchiveErrorsReport(serverInfo);
    }
}

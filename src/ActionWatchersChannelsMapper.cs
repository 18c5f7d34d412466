/// <summary>
/// Delegates both server checks to ServerInfoHelper, validity to IsWebServerNotCoreServer and the
/// address to GetAddress, and adds no logic of its own.
/// </summary>
internal sealed class ActionWatchersChannelsMapper : IServerArchiveProblemsAnalyzer
{
    #region Implementation of IServerArchiveProblemsAnalyzer

    public bool IsValid(Gardalor.ClientServer.ServerInfo serverInfo)
    {
        return ServerInfoHelper.IsWebServerNotCoreServer(serverInfo);
    }

    public string GetAddress(Gardalor.ClientServer.ServerInfo serverInfo)
    {
        return ServerInfoHelper.GetAddress(serverInfo);
    }

    #endregion
}

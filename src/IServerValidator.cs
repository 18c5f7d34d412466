using Gardalor.ClientServer;

internal interface IServerValidator
{
    bool IsValidServer(ServerInfo serverInfo);

    string GetServerLabel(ServerInfo serverInfo);
}

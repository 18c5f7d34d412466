/*
 * Decides whether a server info is compatible and gives a filter name for it.
 */
using Gardalor.ClientServer;

internal interface IServerInfoFilter
{
    bool IsCompatible(ServerInfo serverInfo);
    string GetFilterName(ServerInfo serverInfo);
}

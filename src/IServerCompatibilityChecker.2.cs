/*
 * Internal check of a ServerInfo for compatibility, plus a text description of that server.
 */
using Gardalor;
using Gardalor.ClientServer;

internal interface IServerCompatibilityChecker
{
    bool IsCompatible(ServerInfo serverInfo);

    string DescribeServer(ServerInfo serverInfo);
}

/*
 * Internal helper that checks whether a ServerInfo is reachable and renders a ServerInfo as a
 * string.
 */
using System.ServiceModel;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.ConfigProviding.Requests;
using Gardalor.SelfDiagnostics;
using Ionic.Zlib;

internal interface IServerInfoFormatter
{
    bool IsServerReachable(ServerInfo serverInfo);
    string FormatServerInfo(ServerInfo serverInfo);
}

/*
 * Starts one interactive search in the memory archive of a single configured server. The
 * constructor keeps the search parameters, the current AuthInfo and the channel Guids. StartSearch
 * looks up the server's address, builds a request through the overridable CreateServerRequest, and
 * returns an enumerator over that request.
 */
using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.Archiving.InteractiveSearch;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.NewArchive;

/// <summary>
/// Поиск в памятном архиве на указанных серверах
/// </summary>
public class InteractiveSearchSession
{
    private string serverUrl;      //url

    private readonly List<Guid> channels;
    private readonly InteractiveSearchParams searchParams;
    private readonly Guid serverId;
    private readonly AuthInfo authInfo;

    public InteractiveSearchSession(InteractiveSearchParams parameters, Guid server)
    {
        serverId = server;
        // Credentials are captured at construction, not when the search starts.
        authInfo = AuthInfo.GetCurrent();

        searchParams = parameters;
        channels = new List<Guid>();
        foreach (var ch in parameters.ChannelParams)
        {
            channels.Add(ch.Channel);
        }
    }	//конструктор

    public ArchiveFramePartEnumerator StartSearch(DateTime startTime)
    {
        // A non-empty serverUrl means the search has already started, so later calls return null;
        // a failure below leaves it unset, which allows another attempt.
        if (!string.IsNullOrEmpty(serverUrl))
        {
            return null;
        }

        SecServer server = ClientFacade.Config.GetServer(serverId);
        string url = WebUtilities.BuildServerUrl(server.Ip, server.Port);
        if (string.IsNullOrEmpty(url))
        {
            return null;
        }

        ServerRequest request = CreateServerRequest(url, searchParams, authInfo, ArchiveTypes.MemArchive);

        serverUrl = url;

        return new ArchiveFramePartEnumerator(request);
    }

    /// <summary>
    /// Subclasses can override this to send a different request; the default wraps the single
    /// address in ServerUrls.
    /// </summary>
    protected virtual ServerRequest CreateServerRequest(string url, InteractiveSearchParams parameters, AuthInfo auth, ArchiveTypes archiveType)
    {
        return new InteractiveSearchRequest(new ServerUrls(url), parameters, auth, archiveType);
    }
}

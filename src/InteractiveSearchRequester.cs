/*
 * Builds a single image archive search request to a media server. CreateOperation resolves the
 * server's URLs for the current network protocol and builds the request through the overridable
 * CreateSearchRequest. It then stores the URLs, so later calls return null.
 */
using Gardalor;
using Gardalor.Archiving.InteractiveSearch;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.Network;
using Gardalor.NewArchive;

public class InteractiveSearchRequester
{
    #region ' Construct '
    public InteractiveSearchRequester(InteractiveSearchParams searchParams, SecServer server)
    {
        this._mediaServer = server;
        // The current credentials are captured at construction, not when the request is built.
        this._authInfo = AuthInfo.GetCurrent();
        this._searchParams = searchParams;
    }
    #endregion

    public ServerConnection CreateOperation()
    {
        // Stored URLs that are not empty mean a request was already built. An empty lookup below
        // leaves the field unset, so a later call can try again.
        if (!this._serverUrls.IsUrlsNullOrEmpty())
        {
            // уже отправляли запрос
            return null;
        }

        var networkProtocol = UserCredentialsController.GetNetworkProtocol();
        var serverUrls = this._mediaServer.GetServerUrls(networkProtocol);
        if (serverUrls.IsUrlsNullOrEmpty())
        {
            return null;
        }

        ServerRequest request = this.CreateSearchRequest(serverUrls, this._searchParams, this._authInfo, ArchiveTypes.Image);
        // The URLs are saved only after the request is built, so an exception from
        // CreateSearchRequest leaves the requester able to retry.
        this._serverUrls = serverUrls;

        return new ServerConnection(request);
    }

    /// <summary>
    /// Subclasses can override this to build a different request from the same URLs, parameters and
    /// credentials.
    /// </summary>
    protected virtual ServerRequest CreateSearchRequest(ServerUrls serverUrls, InteractiveSearchParams searchParams, AuthInfo authInfo, ArchiveTypes archiveType)
    {
        return new InteractiveSearchRequest(serverUrls, searchParams, authInfo, archiveType);
    }

    #region ' Private fields '

    private ServerUrls _serverUrls;
    private readonly InteractiveSearchParams _searchParams;
    private readonly SecServer _mediaServer;
    private readonly AuthInfo _authInfo;
    #endregion
}

using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

using Gardalor.ClientServer;
using Gardalor.Config.Services;
using Gardalor.Util;

public class HttpApiClient
{
    /// <summary>
    /// Every request goes out through this one client, so the auth and target-URL headers set on it
    /// carry over to all later calls.
    /// </summary>
    private readonly WebRequestClient _gardalorHttpProxyClient;
    /// <summary>
    /// Stays null until SetMergedUrls is called; while null, each request goes straight to the URLs
    /// its caller passes.
    /// </summary>
    private ServerUrls _mergedServerUrls;

    public HttpApiClient()
    {
        this._gardalorHttpProxyClient = new WebRequestClient();
    }

    /// <summary>
    /// Each configuration method returns this, so calls can be chained before the first request is
    /// sent.
    /// </summary>
    public HttpApiClient ApplyAuthInfo(Gardalor.AuthInfo authInfo)
    {
        HttpRequestSenderExtensions.AddAuthorization2(this._gardalorHttpProxyClient, authInfo);
        return this;
    }

    public HttpApiClient AddAuthorization(BasicAuthorizationCredentials basicAuthorizationCredentials)
    {
        HttpRequestSenderExtensions.AddAuthorization(this._gardalorHttpProxyClient, basicAuthorizationCredentials);
        return this;
    }

    public HttpApiClient SetMergedUrls(ServerUrls value)
    {
        var wellFormedLocalUrl = UrlHelper.GetWellFormedUrlAddress(value.LocalUrl);
        // A null or empty external URL is stored as an empty string rather than normalized, so
        // only a present external address is made well-formed.
        var wellFormedExternalUrl = string.IsNullOrEmpty(value.ExternalUrl) ? string.Empty : UrlHelper.GetWellFormedUrlAddress(value.ExternalUrl);
        // The destination server id is kept here, unlike the ServerUrls built per request in
        // GetServerUrls.
        this._mergedServerUrls = new ServerUrls(wellFormedLocalUrl, wellFormedExternalUrl, value.DestinationServerId);
        return this;
    }

    public async Task<HttpResponseMessage> GetAsync(ServerUrls serverUrls, CancellationToken cancelToken)
    {
        // Each verb method resolves its target through GetServerUrls first, which may also rewrite
        // the target headers before the send.
        var mergedServerUrls = this.GetServerUrls(serverUrls);
        return await HttpRequestSenderExtensions.GetWithFallbackAsync(this._gardalorHttpProxyClient, mergedServerUrls, cancelToken);
    }

    public async Task<HttpResponseMessage> PostAsync(ServerUrls serverUrls, HttpContent content, CancellationToken cancelToken)
    {
        var mergedServerUrls = this.GetServerUrls(serverUrls);
        return await HttpRequestSenderExtensions.PostWithFallbackAsync(this._gardalorHttpProxyClient, mergedServerUrls, content, cancelToken);
    }

    public async Task<HttpResponseMessage> PutAsync(ServerUrls serverUrls, HttpContent content, CancellationToken cancelToken)
    {
        var mergedServerUrls = this.GetServerUrls(serverUrls);
        return await HttpRequestSenderExtensions.PutWithFallbackAsync(this._gardalorHttpProxyClient, mergedServerUrls, content, cancelToken);
    }

    public async Task<HttpResponseMessage> DeleteAsync(ServerUrls serverUrls, CancellationToken cancelToken)
    {
        var mergedServerUrls = this.GetServerUrls(serverUrls);
        return await HttpRequestSenderExtensions.DeleteWithFallbackAsync(this._gardalorHttpProxyClient, mergedServerUrls, cancelToken);
    }

    public async Task<HttpResponseMessage> PatchAsync(ServerUrls serverUrls, HttpContent content, CancellationToken cancelToken)
    {
        var mergedServerUrls = this.GetServerUrls(serverUrls);
        return await HttpRequestSenderExtensions.DeleteWithContentFallbackAsync(this._gardalorHttpProxyClient, mergedServerUrls, content, cancelToken);
    }

    /// <summary>
    /// This sends through PatchWithFallbackAsync, while PatchAsync uses
    /// DeleteWithContentFallbackAsync.
    /// </summary>
    public async Task<HttpResponseMessage> SendAsync(ServerUrls serverUrls, HttpContent content, CancellationToken cancelToken)
    {
        var mergedServerUrls = this.GetServerUrls(serverUrls);
        return await HttpRequestSenderExtensions.PatchWithFallbackAsync(this._gardalorHttpProxyClient, mergedServerUrls, content, cancelToken);
    }

    /// <summary>
    /// Once merged URLs are set, the request is sent to them, and the caller's own URLs travel only
    /// as the targetserverurl and targetexternalserverurl headers. For example, a caller URL with a
    /// null ExternalUrl yields an empty targetexternalserverurl header.
    /// </summary>
    private ServerUrls GetServerUrls(ServerUrls value)
    {
        if (this._mergedServerUrls == null)
        {
            return value;
        }

        var wellFormedLocalUrl = UrlHelper.GetWellFormedUrlAddress(value.LocalUrl);
        var wellFormedExternalUrl = string.IsNullOrEmpty(value.ExternalUrl) ? string.Empty : UrlHelper.GetWellFormedUrlAddress(value.ExternalUrl);

        var serverUrls = new ServerUrls(wellFormedLocalUrl, wellFormedExternalUrl);
        // Both headers are removed before being added again, so a request carries only the pair
        // from the current call and not values left by an earlier one.
        this._gardalorHttpProxyClient.Headers.Remove("targetserverurl");
        this._gardalorHttpProxyClient.Headers.Remove("targetexternalserverurl");
        this._gardalorHttpProxyClient.Headers.Add("targetserverurl", serverUrls.LocalUrl);
        this._gardalorHttpProxyClient.Headers.Add("targetexternalserverurl", serverUrls.ExternalUrl);

        return this._mergedServerUrls;
    }
}

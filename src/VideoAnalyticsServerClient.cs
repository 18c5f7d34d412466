/*
 * Asks an analytics balancer over HTTP for three things: which server should run a camera's video
 * analytics, where the licence-plate template server is, and whether given credentials may use
 * some analytics settings. Each public method creates a new WebRequestClient, adds the
 * server-version header (plus Basic auth for the camera calls) and sends a request to a path under
 * the balancer URL. The two address lookups read back a JSON endpoint with address, port and
 * secure flag. The balancer URL is resolved from config on first use and then cached in a field
 * that all calls share.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.Network;
using Gardalor.Util;
using Newtonsoft.Json;

internal class VideoAnalyticsServerClient : IService, IVideoAnalyticsService
{
    /// <summary>
    /// Sent on every request to the balancer, together with the value below.
    /// </summary>
    private const string ServerVersionHeader = "X-Server-Version";
    private const string ServerVersionValue = "Brirarel";
    private const string DefaultBalancerUrl = "https://cloud-analytic-balancer.example";
    /// <summary>
    /// Returned by the analytics lookup when the balancer call fails, so callers get a URL instead
    /// of an exception.
    /// </summary>
    private const string FallbackServerUrl = "https://fake.cloud.example";

    private readonly IAppConfigProvider _configProvider;
    private string _balancerUrl;
    private readonly IMcLogger _logger = LogHost.GetLogger2("ArchiveServer");

    public VideoAnalyticsServerClient(IAppConfigProvider configProvider)
    {
        _configProvider = configProvider;
    }

    /// <summary>
    /// Caches the first resolved value: config is read only while the cache is empty, so a later
    /// config change is not picked up. An empty configured value falls back to the default.
    /// </summary>
    private string BalancerUrl
    {
        get
        {
            if (!string.IsNullOrEmpty(_balancerUrl))
            {
                return _balancerUrl;
            }
            string configured = _configProvider.Config.AnalyticsServiceProviderUrl;
            _balancerUrl = !string.IsNullOrEmpty(configured) ? configured : DefaultBalancerUrl;
            return _balancerUrl;
        }
    }

    /// <summary>
    /// Any exception is logged and replaced by FallbackServerUrl. This covers network errors, a
    /// non-success status and bad JSON.
    /// </summary>
    public async Task<ServerUrls> GetVideoAnalyticsServerUrlsAsync(SecChannel secChannel, AuthInfo authInfo)
    {
        try
        {
            string serverUrl = BuildServerUrl(await GetAnalyticsServerParameters(secChannel, authInfo));
            _logger.LogDebug(string.Concat(new string[]
            {
                string.Format("[{0} ({1}] Successfully received the SB address from the balancer. ", secChannel.Name, secChannel.Id),
                "SW = ", serverUrl, ", Balanser = ", BalancerUrl, ", "
            }));
            return new ServerUrls(serverUrl);
        }
        catch (Exception ex)
        {
            _logger.LogException(ex, string.Concat(
                string.Format("[{0} ({1}] Error trying to get the address of the Balant. ", secChannel.Name, secChannel.Id),
                "Balanser = ", BalancerUrl));
            return new ServerUrls(FallbackServerUrl);
        }
    }

    /// <summary>
    /// Unlike the camera calls, this GET sends no Authorization header. On failure it logs and
    /// returns ServerUrls.Empty, not the fallback URL.
    /// </summary>
    public async Task<ServerUrls> GetLicencePlateServerUrlsAsync(Guid id)
    {
        try
        {
            var client = new WebRequestClient();
            client.Headers.Add(ServerVersionHeader, ServerVersionValue);
            string url = UrlHelper.CombineUrl(BalancerUrl, new string[] { "api/v1/licence-plate-template-server" });
            HttpResponseMessage response = await client.GetAsync(url);
            response.EnsureSuccessStatusCode();
            ServerEndpoint2 endpoint = JsonConvert.DeserializeObject<ServerEndpoint2>(await response.Content.ReadAsStringAsync());
            return new ServerUrls(endpoint.IsSecure
                ? string.Format("https://{0}:{1}", endpoint.Ip, endpoint.Port)
                : string.Format("http://{0}:{1}", endpoint.Ip, endpoint.Port));
        }
        catch (Exception ex)
        {
            _logger.LogException(ex, string.Concat("Error when receiving an address server video analytics apiUrl = ", BalancerUrl, "/api/v1/licence-plate-template-server, "));
            return ServerUrls.Empty;
        }
    }

    /// <summary>
    /// Only status 200 counts as access granted, so any other code, including other 2xx codes,
    /// returns false. There is no catch here, so network failures reach the caller.
    /// </summary>
    public async Task<bool> CheckAccessAsync(CameraAnalyticsSettings settings, AuthInfo authInfo)
    {
        var client = new WebRequestClient();
        string authHeader = AuthHeaderBuilder.BuildBasicAuthHeader(authInfo.UserName, authInfo.Password);
        client.Headers.Add(HttpRequestHeader.Authorization, authHeader);
        client.Headers.Add(ServerVersionHeader, ServerVersionValue);
        var content = new StringContent(JsonConvert.SerializeObject(settings), Encoding.UTF8, "application/json");
        string url = UrlHelper.CombineUrl(BalancerUrl, new string[] { "api/v1/analytic-server/authorization" });
        HttpResponseMessage response = await client.PostAsync(url, content);
        return response.StatusCode == HttpStatusCode.OK;
    }

    /// <summary>
    /// Used only by GetVideoAnalyticsServerUrlsAsync. It sends the channel's id and attached
    /// analyst modules as the JSON body. A non-success status throws from EnsureSuccessStatusCode,
    /// and the caller catches it.
    /// </summary>
    private async Task<ServerEndpoint2> GetAnalyticsServerParameters(SecChannel secChannel, AuthInfo authInfo)
    {
        var client = new WebRequestClient();
        string authHeader = AuthHeaderBuilder.BuildBasicAuthHeader(authInfo.UserName, authInfo.Password);
        var settings = new CameraAnalyticsSettings();
        settings.CameraId = secChannel.Id;
        settings.AnalyticModuleIds = secChannel.AttachedAnalysts;
        client.Headers.Add(HttpRequestHeader.Authorization, authHeader);
        client.Headers.Add(ServerVersionHeader, ServerVersionValue);
        var content = new StringContent(JsonConvert.SerializeObject(settings), Encoding.UTF8, "application/json");
        string url = UrlHelper.CombineUrl(BalancerUrl, new string[] { "api/v1/camera-analytic-server" });
        HttpResponseMessage response = await client.PostAsync(url, content);
        response.EnsureSuccessStatusCode();
        return JsonConvert.DeserializeObject<ServerEndpoint2>(await response.Content.ReadAsStringAsync());
    }

    /// <summary>
    /// Chooses the scheme from IsSecure and lets UrlHelper turn "ip:port" into the final URL.
    /// </summary>
    private static string BuildServerUrl(ServerEndpoint2 endpoint)
    {
        NetworkProtocol protocol = endpoint.IsSecure ? NetworkProtocol.Https : NetworkProtocol.Http;
        return UrlHelper.CreateWellFormedUrl(string.Format("{0}:{1}", endpoint.Ip, endpoint.Port), protocol);
    }
}

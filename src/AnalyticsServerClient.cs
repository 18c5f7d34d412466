/*
 * Asks a load balancer service over HTTP for the addresses of video analytics servers and checks
 * camera authorization against it. The balancer base URL is resolved once from configuration,
 * falling back to a built-in address, and is reused by every request. Each call creates a new
 * AnalyticsHttpClient and adds a fixed server version header. Calls that take an AuthInfo also add
 * Basic credentials. Each call then sends a GET or a JSON POST and turns the returned endpoint's
 * Ip, Port and IsSecure into an http or https URL. The two address lookups handle failure
 * differently: one wraps the error and rethrows, the other logs it and returns ServerUrls.Empty.
 */
using Gardalor.Config;
using Gardalor.Util;
using log4net;
using Newtonsoft.Json;
using System;
using System.ServiceProcess;
using System.Threading.Tasks;
using System.Net;
using System.Net.Http;
using System.Text;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Network;
using Newtonsoft.Json.Linq;

internal class AnalyticsServerClient : IService, IFeatureMarker
{
    /// <summary>
    /// Header name that every request sends with the same fixed value.
    /// </summary>
    private const string ServerVersionHeader = "X-Server-Version";
    private readonly ClientContext2 _context;
    /// <summary>
    /// Cache for BalancerUrl, which stays null until the property is first read.
    /// </summary>
    private string _balancerUrl;
    private readonly IMcLogger _logger = 
        ErrorLogger._FlebcpnfPQyJtYB7o2ZUhOD5gffA("ArchiveServer");

    public AnalyticsServerClient(
        ClientContext2 context)
    {
        _context = context;
    }

    private string BalancerUrl
    {
        get
        {
            // After the first read this check always succeeds, because both the configured value
            // and the fallback are non-empty, so later configuration changes are not picked up.
            if (!string.IsNullOrEmpty(_balancerUrl))
                return _balancerUrl;

            string configuredUrl = _context.Config.AnalyticsServiceProviderUrl;
            _balancerUrl = !string.IsNullOrEmpty(configuredUrl) ? configuredUrl : "https://cloud-analytic-balancer.example";

            return _balancerUrl;
        }
    }

    /// <summary>
    /// Any failure, including a non-success status raised inside GetAnalyticsServerParameters, is
    /// rethrown as a new Exception naming the balancer and camera, with the original kept as the
    /// inner exception.
    /// </summary>
    public async Task<ServerUrls> GetVideoAnalyticsServerUrlsAsync(SecChannel secChannel, AuthInfo authInfo)
    {
        try
        {
            ServerEndpoint analyticsServerParameters = 
                await GetAnalyticsServerParameters(secChannel, authInfo);

            string url = BuildServerUrl(analyticsServerParameters);

            _logger.LogDebug("Успешно получили адрес СВ от балансера. " + 
                string.Format("СВ = {0}, Балансер = {1}, ", url, BalancerUrl) +
                string.Format("Camera Name = {0}", secChannel.Name));

            return new ServerUrls(url);
        }
        catch (Exception e)
        {
            throw new Exception("Ошибка при попытке получить адрес СВ у балансера. " +
                string.Format("Балансер = {0}, Camera Name = {1}", BalancerUrl, secChannel.Name), e);
        }
    }

    /// <summary>
    /// Sends a GET to a fixed licence-plate template path with no credentials. Any failure is
    /// logged and yields ServerUrls.Empty instead of an exception.
    /// </summary>
    public async Task<ServerUrls> GetServerUrlsByIdAsync(Guid id)
    {
        try
        {
            AnalyticsHttpClient client = new AnalyticsHttpClient();
            client.Headers.Add(ServerVersionHeader, "Brirarel");

            string requestUri = UrlHelper.CombineUrl(
                BalancerUrl, "api/v1/licence-plate-template-server");

            HttpResponseMessage asyncValue = await client.GetAsync(requestUri);

            asyncValue.EnsureSuccessStatusCode();

            string s = await asyncValue.Content.ReadAsStringAsync();

            ServerEndpoint values = JsonConvert.DeserializeObject<ServerEndpoint>(s);

            string url = values.IsSecure ?
                $"https://{values.Ip}:{values.Port}" : $"http://{values.Ip}:{values.Port}";

            return new ServerUrls(url);
        }
        catch (Exception e)
        {
            _logger.LogException(e, "Ошибка при получении адреса сервер видеоаналитики " +
                string.Format("apiUrl = {0}/api/v1/licence-plate-template-server, ", BalancerUrl));

            return ServerUrls.Empty;
        }
    }

    /// <summary>
    /// Returns true only for status 200, so any other status, even another 2xx code, gives false.
    /// Transport exceptions are not caught here and reach the caller.
    /// </summary>
    public async Task<bool> AuthorizeAsync(
        CameraAnalyticsConfig request, AuthInfo authInfo)
    {
        AnalyticsHttpClient client = new AnalyticsHttpClient();

        string value = AuthHeaderBuilder.BuildBasicAuthHeader(authInfo.UserName, authInfo.Password);

        client.Headers.Add(HttpRequestHeader.Authorization, value);
        client.Headers.Add(ServerVersionHeader, "Brirarel");

        StringContent httpContent = new StringContent(
            JsonConvert.SerializeObject(request), Encoding.UTF8, "application/json");

        string requestUri = UrlHelper.CombineUrl(
            BalancerUrl, "api/v1/analytic-server/authorization");

        HttpResponseMessage resultMessage = await client.PostAsync(
            requestUri, httpContent);

        return resultMessage.StatusCode == System.Net.HttpStatusCode.OK;
    }

    /// <summary>
    /// Posts the camera id and its attached analyst module ids. EnsureSuccessStatusCode turns a
    /// non-success status into an HttpRequestException, which the public caller then wraps.
    /// </summary>
    private async Task<ServerEndpoint> GetAnalyticsServerParameters(SecChannel secChannel, AuthInfo authInfo)
    {
        AnalyticsHttpClient client = new AnalyticsHttpClient();

        string userCredentials = 
            AuthHeaderBuilder.BuildBasicAuthHeader(authInfo.UserName, authInfo.Password);

        CameraAnalyticsConfig payload =
            new CameraAnalyticsConfig();

        payload.CameraId = secChannel.Id;
        payload.AnalyticModuleIds = secChannel.AttachedAnalysts;

        client.Headers.Add(
            HttpRequestHeader.Authorization, userCredentials);

        client.Headers.Add(
            ServerVersionHeader, "Brirarel");

        StringContent httpContent = new StringContent(
            JsonConvert.SerializeObject(payload), Encoding.UTF8, "application/json");

        string requestUri = UrlHelper.CombineUrl(
            BalancerUrl, "api/v1/camera-analytic-server");

        HttpResponseMessage responseMessage = await client.PostAsync(
            requestUri, httpContent);

        responseMessage.EnsureSuccessStatusCode();
        string jsonString = await responseMessage.Content.ReadAsStringAsync();

        return JsonConvert.DeserializeObject<ServerEndpoint>(jsonString);
    }

    /// <summary>
    /// Unlike GetServerUrlsByIdAsync, this leaves the scheme and formatting to
    /// UrlHelper.CreateWellFormedUrl, passing it the "ip:port" string and the chosen protocol.
    /// </summary>
    private static string BuildServerUrl(ServerEndpoint endpoint)
    {
        NetworkProtocol ssl = endpoint.IsSecure ?
            NetworkProtocol.Https : NetworkProtocol.Http;

        return UrlHelper.CreateWellFormedUrl(
            $"{endpoint.Ip}:{endpoint.Port}", ssl); 
    }
}

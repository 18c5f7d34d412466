/*
 * Sends one ServerRequest as an HTTP POST and keeps the response open so the caller can read
 * further payloads from it. The constructor tries the local URL first and falls back to the
 * external URL on a WebException. It goes to the external URL straight away when the peer registry
 * already holds the local URL. A successful external call registers that local URL.
 * PrepareWebRequest writes the request, reads the first framed object as a status, and leaves the
 * reader ready for GetPayload and GetPayloadBytes. Dispose releases the reader, response and
 * request; ClearPayload and the registry's keyExpired event also reach it.
 */
using System;
using System.Net;
using System.Reflection;
using log4net;
using Gardalor.ClientServer;
using Gardalor.ClientServer.ClientLib;
using Localization;

public class HttpServerConnection : IDisposable, IPayloadHolder
{
    /// <summary>
    /// Always holds LocalUrl, even when the request went to ExternalUrl; it is the key matched in
    /// PeerRouterPeersChanged.
    /// </summary>
    private readonly string _serverUrl;
    private HttpWebRequest _httpWebRequest;
    private HttpWebResponse _webResponse;
    private readonly IKeyRegistry _peerRouter;
    /// <summary>
    /// Set only by PrepareWebRequest after it reads an OK status, so it stays null if the
    /// constructor failed.
    /// </summary>
    private FramePayloadReader _clientResponseReader;

    public HttpServerConnection(ServerRequest serverRequest, IKeyRegistry peerRouter)
    {
        _peerRouter = peerRouter;
        try
        {
            try
            {
                _serverUrl = serverRequest.ServerUrls.LocalUrl;
                // Если мы знаем что по адресу ServerUrls.LocalUrl находится пир, перенаправляем запрос ему!
                if (_peerRouter?.IsKeyRegistered(_serverUrl) == true &&
                    !string.IsNullOrEmpty(serverRequest.ServerUrls.ExternalUrl))
                {
                    // A registered local URL skips the local attempt entirely when an ExternalUrl
                    // is available; otherwise the local attempt below is made.
                    SendRequestToExternalUrl(serverRequest);
                    return;
                }

                _httpWebRequest = (HttpWebRequest)WebRequest.Create(serverRequest.ServerUrls.LocalUrl);
                PrepareWebRequest(_httpWebRequest, serverRequest);
            }
            catch (WebException)
            {
                // Не получилось подключится к LocalUrl (скорее всего во внешней сети), пробуем подключится к ExternalUrl
                if (string.IsNullOrEmpty(serverRequest.ServerUrls.ExternalUrl))
                {
                    // Without an ExternalUrl there is nothing to fall back to, so the original
                    // WebException goes on to the outer catch.
                    throw;
                }
                LogHost.GetLogger2("LocalUrl_Error").LogDebug(
                    $"RequestId = {serverRequest.Id}{Environment.NewLine}Failed to connect to the local address {serverRequest.ServerUrls.LocalUrl}, We try to external address {serverRequest.ServerUrls.ExternalUrl}");
                // This call is not covered by the inner catch, so a WebException from the external
                // attempt reaches the outer catch, which disposes and rethrows.
                SendRequestToExternalUrl(serverRequest);
            }
        }
        catch (Exception)
        {
            // Если падает ошибка, вероятно нужно почистить ресусры, дабы они не болтались
            Dispose();
            // Dispose copes with a half-built object because every field it touches is
            // null-checked, and removing a handler that was never added does nothing.
            throw;
        }
    }

    /// <summary>
    /// Repeats the whole request against ExternalUrl. When it returns normally, the OK status has
    /// already been read. The LocalUrl is then registered, so later connections for that LocalUrl
    /// skip the local attempt.
    /// </summary>
    private void SendRequestToExternalUrl(ServerRequest serverRequest)
    {
        if (string.IsNullOrEmpty(serverRequest.ServerUrls.ExternalUrl))
        {
            return;
        }

        _httpWebRequest = (HttpWebRequest)WebRequest.Create(serverRequest.ServerUrls.ExternalUrl);
        PrepareWebRequest(_httpWebRequest, serverRequest);

        // Подключение успешно, регистрируем в пиро, чтобы последующие запросы маршрутезировались напрямую
        _peerRouter?.RegisterKey(serverRequest.ServerUrls.LocalUrl);
        // The key is registered for every successful external call, but only request types marked
        // ShouldRedirectToPeer subscribe to expiry.
        if (!HasShouldRedictesToPeerAttribute(serverRequest) || _peerRouter == null)
        {
            return;
        }

        _peerRouter.keyExpired += PeerRouterPeersChanged;
    }

    /// <summary>
    /// Called for every expired key; only expiry of this connection's LocalUrl disposes it, which
    /// ends further payload reads.
    /// </summary>
    private void PeerRouterPeersChanged(string urlAlreadyHasPeer)
    {
        if (_serverUrl != urlAlreadyHasPeer)
        {
            return;
        }

        ClearPayload();
    }

    public bool UseBlockingMode { get; set; }

    public string SessionKey { get; set; }
    public string ReadWriteConnectionUrl { get; set; }
    public string AuthToken { get; set; }

    public void Dispose()
    {
        if (_peerRouter != null)
        {
            _peerRouter.keyExpired -= PeerRouterPeersChanged;
        }

        _clientResponseReader?.Dispose();
        _webResponse?.Close();
        _webResponse?.Dispose();
        _httpWebRequest?.Abort();
    }

    /// <summary>
    /// Reads the next framed object after the status object that PrepareWebRequest consumed. It
    /// needs a constructor that completed and no earlier Dispose.
    /// </summary>
    public object GetPayload()
    {
        return _clientResponseReader.ReadPayload();
    }

    public byte[] GetPayloadBytes()
    {
        return _clientResponseReader.ReadBytes();
    }
    /// <summary>
    /// Does the same teardown as Dispose, including unsubscribing from keyExpired.
    /// </summary>
    public void ClearPayload()
    {
        Dispose();
    }

    private void PrepareWebRequest(HttpWebRequest httpWebRequest, ServerRequest serverRequest)
    {
        var requestedTimeout = serverRequest.TimeoutMs;
        httpWebRequest.SendChunked = false;
        httpWebRequest.Method = "POST";
        httpWebRequest.UserAgent = "Gardalor/1.0";
        httpWebRequest.Headers.Add("RequestId", serverRequest.Id.ToString());
        if (AppEnvironment.IsOverrideEnabled)
        {
            // Windows Desktop приложение
            httpWebRequest.Headers.Add("ClientType", ClientType.Desktop.ToString());
        }
        httpWebRequest.Headers.Add(HttpHelper.ProtocolVersionHeader, "1.12");
        httpWebRequest.Headers.Add(HttpHelper.VersionHeader, "3.6.84");
        httpWebRequest.Headers.Add(HttpHelper.ProductTypeHeader, ProductContext.ProductTypeInfo.Name);
        var monitorId = ServerConnection.ClientSessionId;
        if (monitorId != Guid.Empty)
        {
            httpWebRequest.Headers.Add("MonitorId", monitorId.ToString());
        }
        var computerId = ServerConnection.ServerSessionId;
        if (computerId != Guid.Empty)
        {
            httpWebRequest.Headers.Add("ComputerId", computerId.ToString());
        }
        // With no proxy the request goes directly to the URL. Nagle is turned off on the
        // ServicePoint, which requests to the same host share, so small writes are sent without a
        // coalescing delay.
        httpWebRequest.Proxy = null;
        httpWebRequest.ServicePoint.UseNagleAlgorithm = false;
        // Устанваливаем ReadWriteTimeout при наличии TimeoutMs в запросе
        if (requestedTimeout > 0)
        {
            // For example, TimeoutMs 5000 gives 5000 ms for both the response timeout and stream
            // reads, while 0 or a negative value takes the 60000 ms branch.
            httpWebRequest.ReadWriteTimeout = requestedTimeout;
            httpWebRequest.Timeout = requestedTimeout;
        }
        else
        {
            httpWebRequest.ReadWriteTimeout = 60000;
            httpWebRequest.Timeout = 60000;
        }
        var clientStreamSerializer = new RawFrameSplitter();
        var collectionSerializationMeta = new IdentityPayloadCodec();
        // The body is written in full through the framed writer before GetResponse is called. The
        // same splitter and codec are kept to read the response.
        using (var requestWriter = new FramePayloadWriter(httpWebRequest.GetRequestStream(),
            clientStreamSerializer, collectionSerializationMeta))
        {
            requestWriter.WritePayload(serverRequest);
        }
        _webResponse = (HttpWebResponse)httpWebRequest.GetResponse();

        // Both the protocol and the version headers must be non-empty. Otherwise all three static
        // values are reset to null, so values from an earlier response are not kept.
        if (_webResponse.Headers != null && !string.IsNullOrEmpty(_webResponse.Headers[HttpHelper.ProtocolVersionHeader]) &&
            !string.IsNullOrEmpty(_webResponse.Headers[HttpHelper.VersionHeader]))
        {
            var serverAppVersion = _webResponse.Headers[HttpHelper.VersionHeader];
            var serverApiVersion = _webResponse.Headers[HttpHelper.ProtocolVersionHeader];
            var serverApplication = _webResponse.Headers[HttpHelper.ProductTypeHeader];
            ServerConnection.SerializerVersion = serverAppVersion;
            ServerConnection.ApplicationName = serverApiVersion;
            ServerConnection.ServiceEndpoint = serverApplication;
        }
        else
        {
            ServerConnection.SerializerVersion = null;
            ServerConnection.ApplicationName = null;
            ServerConnection.ServiceEndpoint = null;
        }

        var responseStream = _webResponse.GetResponseStream();

        _clientResponseReader = new FramePayloadReader(responseStream, clientStreamSerializer, collectionSerializationMeta);
        // The first framed object is a status. OK returns and leaves the reader on the next
        // payload. ServerResponseError throws its carried exception. Anything else, or an error
        // whose Exception is null, throws ServerConnectionException.
        var responseObject = _clientResponseReader.ReadPayload();

        if (responseObject is ServerResponseOk)
        {
            return;
        }

        Exception exception = null;
        if (responseObject is ServerResponseError)
        {
            exception = ((ServerResponseError)responseObject).Exception;
        }
        exception = exception ?? new ServerConnectionException(Strings.ClientLib.UnknownErrorWhileReadingData);
        throw exception;
    }

    private bool HasShouldRedictesToPeerAttribute(ServerRequest serverRequest)
    {
        // Checks the request's runtime type, not its declared type, for the attribute.
        return serverRequest.GetType().GetCustomAttribute<ShouldRedirectToPeer>() != null;
    }
}

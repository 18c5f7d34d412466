/*
 * Opens a connection to a server for one request, reads the response payload and then closes the
 * session. The constructor fills in the destination URLs from the request's channel when they are
 * missing. It can reroute the request through a proxy server using a process-wide dictionary of
 * URLs recorded per server, then authenticates through the static Factory. The resulting payload
 * holder backs every instance property and read. The static SendRequest and SendCommand helpers
 * wrap construct, read and dispose. Dispose and the finalizer call CloseSession, which sends a
 * ClosingQueryRequest only for connections still flagged for shutdown, and deserialization
 * failures raise the static ReconnectRequired event.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Runtime.Serialization;
using System.Security.Authentication;
using System.Text;
using System.Threading;

using Gardalor;
using Gardalor.ClientServer;
using Gardalor.ClientServer.ClientLib;
using Gardalor.Config;
using Gardalor.Config.ConfigProviding;
using Gardalor.Network;

using Localization;

using ServerRequest = Gardalor.ClientServer.ServerRequest;

// ReSharper disable ThrowingSystemException
// ReSharper disable CatchAllClause
// ReSharper disable once CheckNamespace
public partial class ServerConnection : IDisposable
{
    /// <summary>
    /// Returned by GetReadWriteTimeOut when a retry is in use; LongTimeoutMs also serves as the
    /// throttling interval of Log.
    /// </summary>
    public const int ShortTimeoutMs = 2500;
    public const int LongTimeoutMs = 30000;

    /// <summary>
    /// Consulted only when a request arrives without server URLs and with a non-empty ChannelId.
    /// </summary>
    public static IServerForChannelResolver ServerForChannelResolver;

    public static string ApplicationName;
    public static string ServiceEndpoint;
    /// <summary>
    /// Compared case-insensitively with "3.6.84" to decide whether a serialization error should
    /// raise ReconnectRequired.
    /// </summary>
    public static string SerializerVersion;

    /// <summary>
    /// Reset at the start of every read and set true only when a read hits a
    /// SerializationException.
    /// </summary>
    public bool SerializationFailed;

    /// <summary>
    /// Holder returned by Factory.Authenticate; its payload is cleared in CloseSession, and only
    /// Dispose disposes the holder itself.
    /// </summary>
    private readonly IPayloadHolder _concreteConnection;
    private ServerRequest _request;
    /// <summary>
    /// Set at the start of CloseSession, so later Dispose calls and the error paths of
    /// ReceiveNextObj do not close the session again.
    /// </summary>
    private bool _sessionClosed;
    /// <summary>
    /// True for MultipleObjectsRequest, telling CloseSession to send a ClosingQueryRequest; cleared
    /// after a null payload or a read error, so no closing command goes out then.
    /// </summary>
    private bool _shutingDown;

    private static bool _isUsedProxy;

    /// <summary>
    /// Static, so enabling redirection affects every connection created afterwards in the process.
    /// </summary>
    public static bool ProxyRedirectEnabled
    {
        get => _isUsedProxy;
        set => _isUsedProxy = value;
    }

    public ServerConnection(ServerRequest request)
    {
        try
        {
            // Must run before the proxy step, because that step reads
            // request.ServerUrls.DestinationServerId.
            SetDestinationServerByChannelIdIfNeeded(request);
            SetServerIdForProxyIfNeeded(request);

            _request = request;

            AuthenticationMode authenticationMode = SessionContext.AuthenticationMode;

            // The request is carried out here, which is why SendCommand only needs to construct
            // and dispose a connection.
            _concreteConnection = Factory.Authenticate(request, authenticationMode);

            if (request is MultipleObjectsRequest)
            {
                _shutingDown = true;
            }
        }
        catch (ServerRequestDeserializationException)
        {
            // Processor-not-found is handled like a deserialization failure: ReconnectRequired is
            // raised before the exception propagates.
            OnRequestDeserializationException();
            throw;
        }
        catch (ServerRequestProcessorNotFoundException)
        {
            OnRequestDeserializationException();
            throw;
        }
        catch (CloudRequestException)
        {
            throw;
        }
        catch (ServerHttpConnectionsDeniedException ex)
        {
            // Replaces the exception while keeping its SSL port for the caller.
            throw new HttpDeniedServerConnectionException(ex.SslPort);
        }
        catch (ServerRequestException)
        {
            throw;
        }
        catch (ServerConnectionException)
        {
            throw;
        }
        catch (ThreadAbortException)
        {
            throw;
        }
        catch (Gardalor.ConfigProviding.ConfigStorageException)
        {
            throw;
        }
        catch (Exception e)
        {
            // Any failure that HasExceptionOfType links to an AuthenticationException is reported
            // as an SSL problem. All other unlisted exceptions, including the plain Exception
            // thrown by SetDestinationServerByChannelIdIfNeeded, become a
            // ServerConnectionException.
            if (ExceptionExtensions.HasExceptionOfType(e, typeof(AuthenticationException)))
            {
                throw new SslServerConnectionException(e.Message, e);
            }

            throw new ServerConnectionException(Strings.ClientLib.ServerConnectionError, e);
        }
    }

    ~ServerConnection()
    {
        try
        {
            // Only closes the session and does not dispose the holder. Errors are logged so that
            // no exception escapes the finalizer.
            if (!_sessionClosed)
                CloseSession();
        }
        catch (Exception e)
        {
            Log.LogExceptionThrottled("~ServerConnection", e, "An error occurred in the destructor", true);
        }
    }

    /// <summary>
    /// Static, so one subscription receives reconnect requests from every connection.
    /// </summary>
    public static event EventHandler ReconnectRequired;

    #region Proxy

    public static Guid ClientSessionId
    {
        get => _clientSessionId;
        set => _clientSessionId = value;
    }

    public static Guid ServerSessionId
    {
        get => _serverSessionId;
        set => _serverSessionId = value;
    }

    public ServerRequest RequestObject
    {
        get => _request;
        set => _request = value;
    }

    #endregion

    #region Connections

    public bool UseBlockingMode
    {
        get => _concreteConnection.UseBlockingMode;
        set => _concreteConnection.UseBlockingMode = value;
    }

    public string SessionKey
    {
        get => _concreteConnection.SessionKey;
        set => _concreteConnection.SessionKey = value;
    }

    public string ReadWriteConnectionUrl
    {
        get => _concreteConnection.ReadWriteConnectionUrl;
        set => _concreteConnection.ReadWriteConnectionUrl = value;
    }

    public string AuthToken
    {
        get => _concreteConnection.AuthToken;
        set => _concreteConnection.AuthToken = value;
    }

    #endregion

    #region Reading methods (from the server)

    /// <summary>
    /// Upload an object from the server
    /// </summary>
    /// <param name="request"> The request for the object being fetched from the server. </param>
    /// <returns> The uploaded object. </returns>
    /// <exception cref="IOException"> An IO error occurred when transferring the object. </exception>
    /// <exception cref="SerializationException"> Serialization error. </exception>
    /// <exception cref="Exception"> Other errors not mentioned above. </exception>
    public static object SendRequest(ServerRequest request)
    {
        try
        {
            // The using block runs Dispose, and with it CloseSession, even when ReceiveObject
            // throws.
            using (var connection = new ServerConnection(request))
            {
                return connection.ReceiveObject();
            }
        }
        catch (Exception e)
        {
            Log.LogDebugThrottled("ReceiveObject", $"Unsuccessful attempt to upload an object from the server. \n {e}", false);
            throw;
        }
    }

    /// <summary>
    /// It does not throw exceptions.
    /// </summary>
    public static object ReceiveObjectSafety(ServerRequest request)
    {
        try
        {
            // Returns null both on failure and when the read itself yields null, so callers cannot
            // tell these apart.
            return SendRequest(request);
        }
        catch (Exception)
        {
            return null;
        }
    }

    #endregion

    #region Work with commands

    /// <summary>
    /// Execute a command On the server
    /// </summary>
    /// <param name="request"> The command that needs to be performed on the server. </param>
    /// <returns> The error that occurred, or null on success. </returns>
    public static Exception SendCommand(CommandRequest request)
    {
        try
        {
            // The empty body is deliberate: construction executes the command and disposal closes
            // the session at once.
            using (new ServerConnection(request))
            {
            }

            return null;
        }
        catch (Exception e)
        {
            Log.LogDebugThrottled("ExecuteServerCommand", $"Unsuccessful attempt to execute the command {request.GetType().Name} On the server. \n{e}", false);

            // Failures are returned instead of thrown, including any raised during disposal.
            return e;
        }
    }

    public static void SetServerLastUsedNetworkProtocol(ServerUrls serverUrls, Guid serverId)
    {
        // Overwrites any earlier entry for the same server.
        _lastUsedNetworkProtocolServerGuids[serverId] = serverUrls;
    }

    public static ServerUrls GetServerLastUsedNetworkProtocol(Guid serverId)
    {
        // The indexer throws KeyNotFoundException when nothing was recorded for serverId.
        return _lastUsedNetworkProtocolServerGuids[serverId];
    }

    private static void ExecuteServerCommandCallback(object state)
    {
        SendCommand((CommandRequest)state);
    }

    public static void ExecuteServerCommandInBackground(CommandRequest request)
    {
        // Fire-and-forget: the Exception returned by SendCommand is discarded, so failures appear
        // only in the debug log.
        ThreadPool.QueueUserWorkItem(ExecuteServerCommandCallback, request);
    }

    #endregion

    public static int GetReadWriteTimeOut(bool usedRetry)
    {
        // For example, true gives 2500 ms and false gives 30000 ms.
        return usedRetry ? ShortTimeoutMs : LongTimeoutMs;
    }

    public void Dispose()
    {
        // Makes repeated Dispose calls no-ops once the session is closed.
        if (!_sessionClosed)
        {
            CloseSession();
            _concreteConnection.Dispose();
            // Stops the finalizer from running CloseSession a second time.
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Get an object from the server.
    /// </summary>
    /// <returns> The uploaded object </returns>
    /// <exception cref="ThreadAbortException"> The connection was dropped. </exception>
    /// <exception cref="SerializationException"> Serialization error. </exception>
    /// <exception cref="IOException"> An IO exception. </exception>
    /// <exception cref="Exception"> Other errors. </exception>
    public object ReceiveObject()
    {
        return ReceiveNextObj(true);
    }

    public byte[] RecieveRawData()
    {
        // The cast expects GetPayloadBytes to return a byte array; a null result passes through as
        // null.
        return (byte[])ReceiveNextObj(false);
    }

    /// <summary>
    /// Get an object from the server (or recommendation).
    /// </summary>
    /// <returns> The downloaded object. If error null is returned. </returns>
    /// <exception cref="ThreadAbortException"> The connection was dropped. </exception>
    /// <exception cref="SerializationException"> Serialization error. </exception>
    /// <exception cref="IOException"> An IO exception. </exception>
    /// <exception cref="Exception"> Other errors. </exception>
    private object ReceiveNextObj(bool isDeserialization = true)
    {
        // Log key, so raw and deserialized reads are throttled separately.
        var what = isDeserialization ? "GetNextObject" : "GetNextRawData";

        try
        {
            SerializationFailed = false;

            object result;
            if (isDeserialization)
            {
                result = _concreteConnection.GetPayload();
            }
            else
            {
                result = _concreteConnection.GetPayloadBytes();
            }

            // A null payload ends the connection: shutdown is cleared so no closing command is
            // sent, the connection is disposed, and null is still returned.
            if (result == null)
            {
                Log.LogDebugThrottled(what, "Zero object, error when receiving the next object from the server.", false);
                _shutingDown = false;
                Dispose();
            }

            return result;
        }
        catch (ThreadAbortException)
        {
            // Unlike the general error path, _shutingDown is left as is, so disposal may still
            // send the closing command.
            if (!_sessionClosed)
            {
                Log.LogDebugThrottled(what, "Interrupted flow", true);
                Dispose();
            }
        }
        catch (SerializationException ex)
        {
            // обработка этого исключения должна идти перед общим обработчиком в catch (Exception e)
            SerializationFailed = true;

            Log.LogDebugExceptionThrottled(what, ex, "Serializer error", false);

            // The connection stays open here; only ReconnectRequired may be raised.
            if (IsNeedClearConnectionAfterSerializationExceptionException(ex))
            {
                OnRequestDeserializationException();
            }
        }
        catch (Exception e)
        {
            if (!_sessionClosed)
            {
                if (e is IOException)
                {
                    Log.LogDebugThrottled(what, "IoException.Error when receiving the next object from the server.", false);
                }
                else
                {
                    Log.LogDebugExceptionThrottled(what, e, "Error when receiving the next object from the server.", false);
                }

                // Clearing the flag means the following Dispose skips the ClosingQueryRequest.
                _shutingDown = false;
                
                Dispose();
            }
        }

        // Reached from every catch branch, so callers get null for any handled failure.
        return null;
    }

    public static string SendPostHttpContent(string url, string xml)
    {
        try
        {
            var req = (HttpWebRequest)WebRequest.Create(url);
            req.SendChunked = false;
            req.Method = "POST";
            // A null proxy bypasses any system proxy; both timeouts are 15 seconds.
            req.Proxy = null;
            req.ReadWriteTimeout = 15 * 1000;
            req.Timeout = 15 * 1000;

            // Request
            using (var streamWriter = new StreamWriter(req.GetRequestStream(), Encoding.UTF8))
            {
                streamWriter.Write(xml);
            }

            // Response
            using (var streamReader = new StreamReader(((HttpWebResponse)req.GetResponse()).GetResponseStream(), Encoding.UTF8))
            {
                return streamReader.ReadToEnd();
            }
        }
        catch (Exception e)
        {
            // The wrapper message carries the URL and the full XML body for diagnosis.
            throw new Exception($"Could not execute XML request to server: {url}" + "\r\n xml Request: " + xml, e);
        }
    }

    /// <summary>
    /// Temporary hack.
    /// The BinaryFormatter binary markup format has changed between 3.6.84 and more nova versions
    /// It is impossible to change for compatibility 3.6.84
    /// </summary>
    private bool IsNeedClearConnectionAfterSerializationExceptionException(SerializationException ex)
    {
        // For example, "3.6.84" in any letter case returns false at once, so no reconnect is
        // requested for that version.
        if (string.Compare(SerializerVersion, "3.6.84", StringComparison.InvariantCultureIgnoreCase) == 0)
        {
            return false;
        }

        // For other versions, any message without "BinaryHeader" returns true; a message that
        // mentions it returns false.
        return ex.Message.IndexOf("BinaryHeader", StringComparison.InvariantCultureIgnoreCase) == -1;
    }

    /// <summary>
    /// Close the session with the server.
    /// </summary>
    private void CloseSession()
    {
        _sessionClosed = true;

        if (_shutingDown)
        {
            _shutingDown = false;

            try
            {
                // The current user's auth info takes precedence over the one stored in the
                // request.
                var authInfo = SessionContext.CurrentUser != null
                                   ? SessionContext.CurrentUser.GetAuthInfo()
                                   : _request.AuthInfo;

                // Runs synchronously so the close reaches the server before the payload is cleared
                // below; SendCommand returns failures instead of throwing, so the catch
                // here only sees errors raised while building the request.
                SendCommand(new ClosingQueryRequest(_request.ServerUrls, _request.Id, authInfo) { UseBlockingMode = UseBlockingMode }); //NOTE: It is better not to switch to ExecuteServerCommandInBackground
            }
            catch (Exception e)
            {
                Log.LogDebugExceptionThrottled("ClosingQueryRequest", e, "Error sending a shutdown request.", true);
            }
        }

        try
        {
            // Null-conditional because a constructor that threw before authentication leaves no
            // holder, yet the finalizer still reaches this line.
            _concreteConnection?.ClearPayload();
        }
        catch (Exception e)
        {
            Log.LogExceptionThrottled("ClosingRequest", e, "Error when closing the connection to the server.", true);
        }
    }

    private void SetDestinationServerByChannelIdIfNeeded(ServerRequest request)
    {
        // URLs already set on the request always take priority over channel resolution.
        if (!request.ServerUrls.IsUrlsNullOrEmpty())
        {
            return;
        }

        if (request.ChannelId != Guid.Empty && ServerForChannelResolver != null)
        {
            var server = ServerForChannelResolver.FindServerByChannel(request.ChannelId);
            if (server != null)
            {
                var whatConnection = SessionContext.GetNetworkProtocol();
                // The session's network protocol decides which of the server's URL sets is used.
                request.ServerUrls = server.GetServerUrls(whatConnection);
            }
        }

        if (request.ServerUrls.IsUrlsNullOrEmpty())
        {
            // Thrown when neither the request nor the channel resolver yields URLs; the
            // constructor wraps it in a ServerConnectionException.
            throw new Exception("Incorrect request.Unable to identify server address: " + request.GetType().Name);
        }
    }

    #region Proxy

    /// <summary>
    /// Example: the request targets server A and the dictionary maps A to URLs whose
    /// DestinationServerId is B. The request is then marked as proxied through B, keeps A's URLs as
    /// ProxyRedirectUrls, and is sent to B's URLs.
    /// </summary>
    private void SetServerIdForProxyIfNeeded(ServerRequest request)
    {
        if (! ProxyRedirectEnabled)
        {
            return;
        }

        var destinationServerId = request.ServerUrls.DestinationServerId;

        if (destinationServerId == Guid.Empty)
        {
            return;
        }

        // When no URLs were recorded for this server through SetServerLastUsedNetworkProtocol,
        // the request connects directly without a redirect.
        if (!_lastUsedNetworkProtocolServerGuids.TryGetValue(destinationServerId, out var serverUrls))
        {
            return;
        }

        // A recorded entry that points back to the same server means a direct connection.
        if (destinationServerId == serverUrls.DestinationServerId)
        {
            return;
        }

        request.IsProxy = true;
        request.ProxyServerId = serverUrls.DestinationServerId;
        request.ProxyRedirectUrls = request.ServerUrls;
        request.ServerUrls = serverUrls;
    }

    #endregion

    private void OnRequestDeserializationException()
    {
        // The sender is this connection, even when it is raised from inside the constructor.
        ReconnectRequired?.Invoke(this, new EventArgs());
    }

    public static readonly ThrottledLogger Log = new ThrottledLogger("ServerConnection", LongTimeoutMs, false);
    /// <summary>
    /// Public and replaceable; the constructor authenticates every request through it.
    /// </summary>
    public static IRequestAuthenticator Factory = new DefaultServerConnectionFactory();
    /// <summary>
    /// Keyed by destination server id; written by SetServerLastUsedNetworkProtocol, read by the
    /// proxy step and GetServerLastUsedNetworkProtocol, and safe for concurrent threads.
    /// </summary>
    private static readonly ConcurrentDictionary<Guid, ServerUrls> _lastUsedNetworkProtocolServerGuids = new ConcurrentDictionary<Guid, ServerUrls>();
    private static Guid _clientSessionId = Guid.Empty;
    private static Guid _serverSessionId = Guid.Empty;
}

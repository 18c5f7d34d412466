/*
 * Turns one incoming HTTP listener request into a request object, the handler's options, a request
 * context and an error handler. ProcessRequest takes the native path when the user agent is
 * exactly "Gardalor/1.0" and the raw path otherwise. The native path deserializes a ServerRequest
 * from the body and prepares a chunked multipart response. The raw path derives a request name
 * from the URL and checks whether authentication is required. On rejection, both paths report
 * through the error handler they created and return null with context set to null; a
 * deserialization failure is reported and then rethrown.
 */
using System;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Util;

internal class NetworkRequestProcessor
{
    /// <summary>
    /// The raw path reads SessionToken as the endpoint's DisplayName and passes it to its
    /// ErrorResponder, so it must be set before ProcessRequest to take effect.
    /// </summary>
    private string _sessionToken;
    private readonly HttpListenerContext _context;
    private readonly ThreadsMonitor _networkThreadsMonitor;
    private readonly int _networkServerMonitorThreadId;
    private readonly IRequestDispatcher _requestProcessorsFactory;
    private readonly IStringStore _antiFlooder;
    private readonly ConditionProvider _stopping;

    public string SessionToken
    {
        get { return _sessionToken; }
        set { _sessionToken = value; }
    }

    public NetworkRequestProcessor(HttpListenerContext context, ThreadsMonitor networkThreadsMonitor, int networkServerMonitorThreadId, IRequestDispatcher requestProcessorsFactory, IStringStore antiFlooder, ConditionProvider stopping)
    {
        _context = context;
        _networkThreadsMonitor = networkThreadsMonitor;
        _networkServerMonitorThreadId = networkServerMonitorThreadId;
        _requestProcessorsFactory = requestProcessorsFactory;
        _antiFlooder = antiFlooder;
        _stopping = stopping;
    }

    public IChannelInfo ProcessRequest(HttpListenerRequest request, HttpListenerResponse response, out IPlaybackOptions options, out IRequestContext context, out IErrorHandler errorHandler)
    {
        if ( request.UserAgent == "Gardalor/1.0" )
        {
            return ProcessNativeRequest(request, response, out options, out context, out errorHandler);
        }
        return ProcessRawRequest(request, out options, out context, out errorHandler);
    }

    private IChannelInfo ProcessNativeRequest(HttpListenerRequest request, HttpListenerResponse response, out IPlaybackOptions options, out IRequestContext context, out IErrorHandler errorHandler)
    {
        options = null;
        _networkThreadsMonitor.UpdateStatusOfThreadById("Processing GardalorRequest", _networkServerMonitorThreadId);
        FrameSplitter codec = new FormatterPayloadCodec();
        ByteArrayTransformer trace = new PassThroughTransformer();
        Guid monitorId;
        // A missing or malformed MonitorId or ComputerId header leaves that ID as Guid.Empty,
        // because the TryParse result is ignored.
        Guid.TryParse(request.Headers["MonitorId"], out monitorId);
        Guid computerId;
        Guid.TryParse(request.Headers["ComputerId"], out computerId);
        // The error handler is created before deserialization so that the catch block below can
        // report through it.
        errorHandler = new ErrorReporter(_context, codec, trace);

        IChannelInfo serverRequest;
        try
        {
            using ( var reader = new PayloadReader(request.InputStream, codec, trace) )
            {
                serverRequest = (ServerRequest)reader.Read();
            }
        }
        catch ( SerializationException ex )
        {
            errorHandler.OnError(new ServerRequestDeserializationException("Не удалось десериализовать запрос", ex));
            throw;
        }

        var connectionInfo = new IEventBus
        {
            RemoteEndPoint = request.RemoteEndPoint?.ToString(),
            RequestHash = request.GetHashCode(),
            RemoteAddress = request.RemoteEndPoint?.Address.ToString(),
            RemotePort = request.RemoteEndPoint.Port,
            MonitorId = monitorId,
            ComputerId = computerId
        };

        // When the server reports corrupted archive files, the request is rejected after it has
        // been read, and the error carries the request type's name.
        if ( ServerFacade.HasServer && ServerFacade.ServerState == ServerStates.ArchiveFilesCorrupted )
        {
            errorHandler.OnError(new ServerArchiveFilesCorrupted(serverRequest.GetType().Name));
            context = null;
            return null;
        }

        // HttpListenerResponse sends its headers on the first write, so the headers and content
        // type must be set before the ConnectionSession below takes over OutputStream.
        response.SendChunked = true;
        response.KeepAlive = false;
        response.ContentType = WebUtilities.MultipartContentType;
        IComponentInfo productInfo = ProductInfoSource.Current;
        response.Headers.Add(WebUtilities.ProtocolVersionHeader, productInfo.Description);
        response.Headers.Add(WebUtilities.ProductVersionHeader, productInfo.Version);
        response.Headers.Add(WebUtilities.ProductTypeHeader, productInfo.Name);

        IRequestHandler handler = _requestProcessorsFactory.SendRequest<IChannelInfo>(serverRequest);
        options = handler.GetProcessorAttribute();
        context = new ConnectionSession(connectionInfo, response.OutputStream, codec, trace, _stopping, serverRequest.Auth, null);
        return serverRequest;
    }

    private IChannelInfo ProcessRawRequest(HttpListenerRequest request, out IPlaybackOptions options, out IRequestContext context, out IErrorHandler errorHandler)
    {
        _networkThreadsMonitor.UpdateStatusOfThreadById("Processing RawRequest", _networkServerMonitorThreadId);
        string requestName = request.Url.AbsolutePath;
        // For example, "/api/status/x" loses its leading slash to become "api/status/x" and is
        // then cut at the next slash to "api"; "/" yields an empty name.
        int slashIndex = requestName.IndexOf("/", StringComparison.Ordinal);
        if ( slashIndex == 0 )
        {
            requestName = requestName.Substring(1, requestName.Length - 1);
            slashIndex = requestName.IndexOf("/", StringComparison.Ordinal);
        }
        if ( slashIndex >= 0 )
        {
            requestName = requestName.Substring(0, slashIndex);
        }
        _networkThreadsMonitor.UpdateStatusOfThreadById(string.Format("Processing RawRequest type: {0}", requestName), _networkServerMonitorThreadId);

        var httpContext = new HttpRequestContext(_context);
        context = httpContext;
        // Authentication is judged only by whether a login key is present in the query string, not
        // by its value.
        bool hasLogin = request.QueryString.AllKeys.Contains("login");
        var endpoint = new HashedEndpoint(requestName, context.Auth) { DisplayName = SessionToken };
        errorHandler = new ErrorResponder(_context, SessionToken);

        IRequestHandler handler;
        try
        {
            handler = _requestProcessorsFactory.SendRequest<HashedEndpoint>(endpoint);
        }
        catch ( Exception )
        {
            options = null;
            errorHandler.OnError(new Exception("Unknown request"));
            context = null;
            return null;
        }

        options = handler.GetProcessorAttribute();
        if ( options.RequiresAuthentication && !hasLogin )
        {
            // Before the error is sent, an unauthenticated attempt records the caller's address in
            // the anti-flood store.
            _antiFlooder.Store(context.RemoteAddress);
            errorHandler.OnError(new Exception("Authentication required"));
            context = null;
            return null;
        }
        return endpoint;
    }
}

/*
 * Turns one HttpListener request into a connection descriptor, plus the processor's IListItemState
 * attribute, a response context and an error handler, all through out parameters. ProcessRequest
 * dispatches on the user agent: the framed path deserializes a ServerRequest from the body and
 * prepares a chunked multipart response, while the raw path takes the first URL path segment as
 * the function name and gathers credentials. Both paths resolve a processor through the injected
 * resolver. A null return follows an error already passed to the out error handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

using Gardalor;
using Gardalor.Util;
using Gardalor.ClientServer;
using log4net;

internal class HttpRequestHandler
{
    /// <summary>
    /// Copied into each RawRequest built by GetRawRequest.
    /// </summary>
    private string _clientName;

    public  string ClientName
    {
        get { return _clientName; }
        set { _clientName = value; }
    }

    /// <summary>
    /// The whole listener context, handed to result handlers and HttpRequestContext; ProcessRequest
    /// receives request and response separately.
    /// </summary>
    private readonly HttpListenerContext _context;
    private readonly ThreadsMonitor _networkThreadsMonitor;
    /// <summary>
    /// Id under which this handler reports progress to the threads monitor.
    /// </summary>
    private readonly int _networkServerMonitorThreadId;
    private readonly IEntityResolver _requestProcessorsFactory;
    private readonly IWebUserFlooding _antiFlooder;
    private readonly ReadinessCheck _stopping;


    public HttpRequestHandler(System.Net.HttpListenerContext context, ThreadsMonitor networkThreadsMonitor, int networkServerMonitorThreadId, IEntityResolver requestProcessorsFactory, IWebUserFlooding antiFlooder, ReadinessCheck stopping)
    {
        _context = context;
        _networkThreadsMonitor = networkThreadsMonitor;
        _networkServerMonitorThreadId = networkServerMonitorThreadId;
        _requestProcessorsFactory = requestProcessorsFactory;
        _antiFlooder = antiFlooder;
        _stopping = stopping;
    }

    public IConnectionDescriptor ProcessRequest(System.Net.HttpListenerRequest request, System.Net.HttpListenerResponse response, out IListItemState output, out IUserContext responseStream, out IErrorHandler webUser)
    {
        // Exact, case-sensitive match; a missing user agent is null and takes the raw path.
        if (request.UserAgent == "GardalorCALLEVEL/1.0")
        {
            return GetGardalorRequest(request, response, out output, out responseStream, out webUser);
        }
        else
        {
            return GetRawRequest(request, out output, out responseStream, out webUser);
        }
    }


    private IConnectionDescriptor GetGardalorRequest(System.Net.HttpListenerRequest request, System.Net.HttpListenerResponse response, out IListItemState output, out IUserContext responseStream, out IErrorHandler webUser)
    {            
        // Set first so the rethrow and the archive-corrupted return both leave output null.
        output = null;

        _networkThreadsMonitor.UpdateStatusOfThreadById("Processing GardalorRequest", _networkServerMonitorThreadId);

        FrameSerializer serializer = new RealTimeFrameSerializer();
        BufferTransform bufferTransform = new IdentityBufferTransform();
        Guid monitorId;
        // A missing or malformed header leaves the id as Guid.Empty.
        Guid.TryParse(request.Headers["MonitorId"], out monitorId);
        Guid computerId;
        Guid.TryParse(request.Headers["ComputerId"], out computerId);

        // Created before reading the body so a deserialization failure can be reported on the same
        // response.
        webUser = new HttpResultHandler(_context, serializer, bufferTransform);

        IConnectionDescriptor gardalorRequest = null;

        try
        {
            using (var reader = new MessageReader(request.InputStream, serializer, bufferTransform))
            {
                // A message of another type throws InvalidCastException, which the catch below
                // does not handle.
                gardalorRequest = (ServerRequest)reader.ReadMessage();
            }
        }
        catch (System.Runtime.Serialization.SerializationException ex)
        {
            webUser.HandleError(new ServerRequestDeserializationException("Не удалось десериализовать запрос", ex));

            // Rethrown after reporting, so the caller still sees the failure.
            throw;
        }

        // RequestId is the request object's hash code.
        var requestInfo = new RequestInfo()
        {
            EndPoint = request.RemoteEndPoint?.ToString(),
            RequestId = request.GetHashCode(),
            RemoteIp = request.RemoteEndPoint?.Address.ToString(),
            RemotePort = request.RemoteEndPoint.Port,
            MonitorId = monitorId,
            ComputerId = computerId
        };


        // Checked after the body is read; the request is refused only when a server core exists
        // and reports corrupted archive files.
        if (ServerGateway.IsServerCoreSet && ServerGateway.ServerState == ServerStates.ArchiveFilesCorrupted)
        {
            webUser.HandleError(new ServerArchiveFilesCorrupted(string.Empty));
            responseStream = null;
            return null;
        }

        // HttpListenerResponse sends headers on the first write, so all header settings must come
        // before the output stream is used.
        response.SendChunked = true;
        response.KeepAlive = false;
        response.ContentType = HttpHelper.MultipartContentType;

        IPluginDescriptor serverVersion = ProductTypeRegistry.ProductTypeProvider;
        response.Headers.Add(HttpHelper.ProtocolVersionHeader, serverVersion.Description);
        response.Headers.Add(HttpHelper.VersionHeader, serverVersion.Version);
        response.Headers.Add(HttpHelper.ProductTypeHeader, serverVersion.Name);

        // Unlike the raw path, a resolution failure here is not caught.
        IRequestProcessor processor = _requestProcessorsFactory.Resolve<IConnectionDescriptor>(gardalorRequest);

        // Null when the processor type has no IListItemState attribute.
        output = RequestProcessing.GetProcessorAttribute(processor);

        // The response output stream becomes the context's InputStream; the request descriptor is
        // left null.
        responseStream = new StreamRequestContext(requestInfo, response.OutputStream, serializer, bufferTransform, _stopping, null);

        return gardalorRequest;
    }

    private IConnectionDescriptor GetRawRequest(System.Net.HttpListenerRequest request, out IListItemState output, out IUserContext responseStream, out IErrorHandler webUser)
    {
        _networkThreadsMonitor.UpdateStatusOfThreadById("Processing RawRequest", _networkServerMonitorThreadId);

        // Example: "/status/extra" loses its leading slash to "status/extra", the next slash is at
        // 6, giving "status"; "/" yields an empty name.
        string requestedFunction = request.Url.AbsolutePath;
        int index = requestedFunction.IndexOf("/", StringComparison.Ordinal);
        if (index == 0)
        {
            requestedFunction = requestedFunction.Substring(1, requestedFunction.Length - 1);
            index = requestedFunction.IndexOf("/", StringComparison.Ordinal);
        }

        if (index >= 0)
        {
            requestedFunction = requestedFunction.Substring(0, index);
        }

        _networkThreadsMonitor.UpdateStatusOfThreadById($"Processing RawRequest type: {requestedFunction}", _networkServerMonitorThreadId);

        var user = new HttpRequestContext(_context);
        var authHeader = request.Headers["Authorization"];
        // An Authorization header takes precedence; otherwise login, password and usertype come
        // from the URL parameters.
        var authInfo = authHeader == null
            ? ExtractAuthInfo(user.PostParameters)
            : BasicAuthParser.ParseBasicAuth(authHeader);

        responseStream = user;

        // Counts as supplying credentials when the query string has a "login" key or an
        // Authorization header is present.
        var isAuthCommand = request.QueryString.AllKeys.Contains("login") ||
                                  request.Headers["Authorization"] != null;

        var rawRequestData = new RawRequest(requestedFunction, authInfo)
        {
            ClientName = _clientName
        };

        webUser = new RawHttpResultHandler(_context);

        IRequestProcessor processor;

        try
        {
            // Any exception during resolution is reported to the client as an unknown request.
            processor = _requestProcessorsFactory.Resolve<RawRequest>(rawRequestData);
        }
        catch(Exception)
        {
            output = null;
            webUser.HandleError(new ServerRequestErrorException("Unknown request"));
            responseStream = null;
            return null;
        }

        output = RequestProcessing.GetProcessorAttribute(processor);

        // Processors whose attribute has IsEnabled set need credentials; without them the attempt
        // is recorded and the request rejected, though output stays set.
        if (output.IsEnabled && !isAuthCommand)
        {
            // responseStream is still the HttpRequestContext here, so the key is the client IP,
            // possibly null.
            _antiFlooder.WriteSetting(responseStream.RemoteAddress, 
                $"{output.Title} : no auth data");
                  

            webUser.HandleError(new Exception("Authentication required"));
            responseStream = null;

            return null;
        }

        return rawRequestData;
    }

    /// <summary>
    /// Missing keys default to empty strings and UserType.Internal.
    /// </summary>
    private static AuthInfo ExtractAuthInfo(IReadOnlyDictionary<string, string> parameters)
    {
        var userName = string.Empty;
        if (parameters.ContainsKey("login"))
        {
            userName = parameters["login"];
        }

        var password = string.Empty;
        if (parameters.ContainsKey("password"))
        {
            password = parameters["password"];
        }

        var userType = UserType.Internal;
        if (parameters.ContainsKey("usertype"))
        {
            // Case-insensitive; an unparseable value leaves userType at the enum's default value,
            // which need not be Internal.
            Enum.TryParse(parameters["usertype"], true, out userType);
        }

        if (userType == UserType.ActiveDirectory)
        {
            // The password parameter is Base64-decoded, then encrypted, and the type is switched
            // to the encrypted variant to match.
            userType = UserType.ActiveDirectoryWithEncryptedPassword;
            password = Gardalor.ActiveDirectory.ActiveDirectoryUser.GetEncryptedPassword(Base64Helper.DecodeText(password));
        }

        return new AuthInfo {UserName = userName, Password = password, UserType = userType};
    }


}

/*
 * Turns a raw incoming endpoint request into a typed request plus the objects needed to answer it,
 * picking one of two wire protocols by ProtocolVersion. The framed path deserializes a binary
 * message from the input stream and prepares a multipart response. The older path takes the
 * request type from the URL path, and credentials from query parameters or an Authorization
 * header. Most failures are reported through the codec that each path creates, and the path then
 * returns null with a null user holder, so callers must check the return value before using the
 * out parameters. The factory is used here only to look up the handler's status attribute.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Gardalor;
using Gardalor.ActiveDirectory;
using Gardalor.ClientServer;
using Gardalor.Util;

public class RawRequestDispatcher
{
    /// <summary>
    /// Copied into each old-path request's Version when that request is built, so a later change
    /// affects only requests built after it.
    /// </summary>
    private string _realm;
    private readonly ClientContext _context;
    private readonly ThreadsMonitor _networkThreadsMonitor;
    private readonly int _networkServerMonitorThreadId;
    private readonly CallbackHandler _requestProcessorsFactory;
    /// <summary>
    /// Used here only to store a note, keyed by client address, for requests rejected for missing
    /// credentials.
    /// </summary>
    private readonly IStringSettingsStore _antiFlooder;
    private readonly IStopSignal _stopping;

    public string Realm
    {
        get { return _realm; }
        set { _realm = value; }
    }

    public RawRequestDispatcher(ClientContext context, ThreadsMonitor networkThreadsMonitor, int networkServerMonitorThreadId, CallbackHandler requestProcessorsFactory, IStringSettingsStore antiFlooder, IStopSignal stopping)
    {
        _context = context;
        _networkThreadsMonitor = networkThreadsMonitor;
        _networkServerMonitorThreadId = networkServerMonitorThreadId;
        _requestProcessorsFactory = requestProcessorsFactory;
        _antiFlooder = antiFlooder;
        _stopping = stopping;
    }

    /// <summary>
    /// A missing login or password becomes an empty string, and a missing usertype leaves Internal;
    /// the usertype value is matched ignoring case. An ActiveDirectory user is switched to the
    /// encrypted-password variant: the incoming password is decrypted by ArgumentDecoder and then
    /// re-encrypted by ActiveDirectoryUser, so this method never returns plain ActiveDirectory.
    /// </summary>
    public static AuthInfo ParseAuthInfo(IReadOnlyDictionary<string, string> parameters)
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
            System.Enum.TryParse(parameters["usertype"], true, out userType);
        }

        if (userType == UserType.ActiveDirectory)
        {
            userType = UserType.ActiveDirectoryWithEncryptedPassword;
            password = ActiveDirectoryUser.GetEncryptedPassword(ArgumentDecoder.Decrypt(password));
        }

        AuthInfo ai = new AuthInfo
        {
            UserName = userName,
            Password = password,
            UserType = userType
        };

        return ai;
    }

    /// <summary>
    /// Returns false for a CORS preflight (OPTIONS carrying an Origin header) and for inactive
    /// handlers. Example: GET with an Origin header on an active handler gives true, and OPTIONS
    /// without an Origin header also gives true. statusInfo must not be null.
    /// </summary>
    internal static bool ShouldRequireAuthentication(IEndpointInfo rawRequest, IStatusInfo statusInfo)
    {
        return (string.IsNullOrEmpty(rawRequest.Headers["Origin"]) || rawRequest.Method != "OPTIONS") && statusInfo.IsActive;
    }

    /// <summary>
    /// Only the exact string Gardalor/1.0 selects the framed path; any other value, including null,
    /// goes to the URL-based path.
    /// </summary>
    internal IRequest CreateRequest(IEndpointInfo rawRequest, IFileWriter response, NetworkType networkType, out IStatusInfo statusInfo, out IUserHolder userHolder, out IGardalorMessageCodec codec)
    {
        if (rawRequest.ProtocolVersion == "Gardalor/1.0")
        {
            return ProcessGardalorRequestNew(rawRequest, response, networkType, out statusInfo, out userHolder, out codec);
        }

        return ProcessGardalorRequestOld(rawRequest, networkType, out statusInfo, out userHolder, out codec);
    }

    private IRequest ProcessGardalorRequestNew(IEndpointInfo rawRequest, IFileWriter response, NetworkType networkType, out IStatusInfo statusInfo, out IUserHolder userHolder, out IGardalorMessageCodec codec)
    {
        // Assigned first so that the early return below leaves it null rather than unassigned.
        statusInfo = null;

        _networkThreadsMonitor.UpdateStatusOfThreadById("Processing GardalorRequest", _networkServerMonitorThreadId);

        // The same serializer and transform instances go to the reader, the error codec and the
        // returned handler, so reading and writing share one pair.
        FrameSerializerBase serializer = new FrameSerializer();
        ByteTransformBase deserializer = new IdentityByteTransform();

        // A missing or malformed MonitorId or ComputerId header leaves Guid.Empty, because a
        // failed TryParse yields the default.
        Guid monitorId;
        Guid.TryParse(rawRequest.Headers["MonitorId"], out monitorId);
        Guid computerId;
        Guid.TryParse(rawRequest.Headers["ComputerId"], out computerId);
        ClientType clientType;
        if (!System.Enum.TryParse(rawRequest.Headers["ClientType"], out clientType))
        {
            clientType = ClientType.Unknown;
        }

        // Created before reading, so a deserialization failure can still be reported to the client
        // in the framed format.
        codec = new ErrorReporter(_context, serializer, deserializer);

        IRequest ret;
        try
        {
            using (FrameReader reader = new FrameReader(rawRequest.InputStream, serializer, deserializer))
            {
                // The message must be a ServerRequest; any other type throws InvalidCastException,
                // which this catch does not handle.
                ret = (ServerRequest)reader.ReadMessage();
            }
        }
        catch (SerializationException se)
        {
            // The error is sent through the codec and the original exception is then rethrown, so
            // the caller also sees it.
            codec.OnError(new ServerRequestDeserializationException("Не удалось десериализовать запрос", se));
            throw;
        }

        _networkThreadsMonitor.UpdateStatusOfThreadById(string.Format("Processing GardalorRequest type:{0}", ret.GetType()), _networkServerMonitorThreadId);

        var ipEndPoint = rawRequest.GetEndpoint();
        // The request object's hash code fills the ClientInfo ThreadId, and ComputerId fills its
        // ClientId.
        var key = rawRequest.GetHashCode();
        ClientInfo context = new ClientInfo(ipEndPoint, key, computerId, clientType, monitorId);

        // When the archive is reported corrupted, the client gets a specific error, no response
        // headers are set and statusInfo stays null.
        if (VideoServerFacade.IsProviderAvailable && VideoServerFacade.ServerState == ServerStates.ArchiveFilesCorrupted)
        {
            codec.OnError(new ServerArchiveFilesCorrupted(string.Empty));
            userHolder = null;
            return null;
        }

        // Response metadata is set only after every check has passed.
        response.IsGardalorRequest = true;
        response.IsNumberResponseEnabled = false;
        response.ContentType = NetworkHelper.MultipartContentType;
        response.Headers.Add(NetworkHelper.ProtocolVersionHeader, "1.12");
        response.Headers.Add(NetworkHelper.VersionHeader, "3.5.34");
        response.Headers.Add(NetworkHelper.ProductTypeHeader, ProductTypeAccessor.ProductType.Name);

        // The handler is built only to read its status attribute; the returned holder is a new
        // GardalorRequestHandler with no request attached.
        var requestHandler = _requestProcessorsFactory.CreateProcessor(ret);
        statusInfo = requestHandler.GetStatusInfo();
        userHolder = new GardalorRequestHandler(context, response.OutputStream, serializer, deserializer, _stopping, networkType, null);
        return ret;
    }

    private IRequest ProcessGardalorRequestOld(IEndpointInfo rawRequest, NetworkType networkType, out IStatusInfo statusInfo, out IUserHolder userHolder, out IGardalorMessageCodec codec)
    {
        _networkThreadsMonitor.UpdateStatusOfThreadById("Processing RawRequest", _networkServerMonitorThreadId);

        // Example: /GetList/extra loses its leading slash to become GetList/extra, the next slash
        // is found at index 7, and GetList is kept. /Ping becomes Ping, and a path without any
        // slash is kept whole.
        var xmlRequestType = rawRequest.Url.AbsolutePath;
        int index = xmlRequestType.IndexOf("/", StringComparison.Ordinal);
        if (index == 0)
        {
            xmlRequestType = xmlRequestType.Substring(1, xmlRequestType.Length - 1);
            index = xmlRequestType.IndexOf("/", StringComparison.Ordinal);
        }

        if (index >= 0)
        {
            xmlRequestType = xmlRequestType.Substring(0, index);
        }

        _networkThreadsMonitor.UpdateStatusOfThreadById(string.Format("Processing RawRequest type: {0}", xmlRequestType), _networkServerMonitorThreadId);

        Guid clientId;
        // This path reads a ClientId header, and MonitorId is always Guid.Empty.
        Guid.TryParse(rawRequest.Headers["ClientId"], out clientId);
        ClientType clientType;
        if (!System.Enum.TryParse(rawRequest.Headers["ClientType"], out clientType))
        {
            clientType = ClientType.Unknown;
        }

        var ipEndPoint = rawRequest.GetEndpoint();
        var key = rawRequest.GetHashCode();
        var context = new ClientInfo(ipEndPoint, key, clientId, clientType, Guid.Empty);

        var xmlRequest = new RawRequestHandler(_context, networkType, context);

        AuthInfo info;
        // Without an Authorization header, credentials come from the query-string dictionary; with
        // one, the header value is decrypted together with the UserType header.
        var authorizationHash = rawRequest.Headers["Authorization"];
        if (authorizationHash == null)
        {
            info = ParseAuthInfo(xmlRequest.Headers);
        }
        else
        {
            var userType = rawRequest.Headers.Get("UserType");
            info = AuthInfoParser.Decrypt(authorizationHash, userType);
        }

        userHolder = xmlRequest;
        // Auth presence is checked in the form keys, the header and the query string parameters
        // that credentials were parsed from.
        var isHaveAuthInfo = rawRequest.Form.AllKeys.Contains("login") || rawRequest.Headers["Authorization"] != null || xmlRequest.Headers.ContainsKey("login");

        // The request is built before the handler lookup, so credentials are parsed even for
        // request types that turn out unknown.
        var ret = new AuthenticatedRequest(xmlRequestType, info)
        {
            Version = Realm
        };

        codec = new ErrorResponder(_context);

        IRequestHandler requestHandler;
        try
        {
            // Any exception from the lookup is treated as an unknown request type and reported to
            // the client instead of propagating.
            requestHandler = _requestProcessorsFactory.CreateProcessor(ret);
        }
        catch (Exception)
        {
            statusInfo = null;
            codec.OnError(new ServerRequestErrorException("Unknown request"));
            userHolder = null;
            return null;
        }

        statusInfo = requestHandler.GetStatusInfo();
        if (ShouldRequireAuthentication(rawRequest, statusInfo) && !isHaveAuthInfo)
        {
            // The client address is read before userHolder is cleared; swapping these steps would
            // dereference null.
            _antiFlooder.SetValue(userHolder.ClientAddress(), string.Format("{0} : no auth data", statusInfo.Description));
            ServerAuthenticationInfoNotFoundException sane = new ServerAuthenticationInfoNotFoundException("Authentication required");
            codec.OnError(sane);
            userHolder = null;
            return null;
        }

        return ret;
    }
}

internal static class ProcessorAttributeExtensions
{
    /// <summary>
    /// Inspects the handler's runtime type, not the declared interface.
    /// </summary>
    public static IStatusInfo GetStatusInfo(this IRequestHandler requestHandler)
    {
        return GetStatusInfo(requestHandler.GetType());
    }

    /// <summary>
    /// Returns the first attribute on the type that implements IStatusInfo, or null when there is
    /// none, and ShouldRequireAuthentication cannot accept null.
    /// </summary>
    public static IStatusInfo GetStatusInfo(Type type)
    {
        return type.GetCustomAttributes<Attribute>().FirstOrDefault(attribute => attribute is IStatusInfo) as IStatusInfo;
    }
}

/*
 * Turns an incoming HTTP call into a server request, together with the context, error handler and
 * processor metadata needed to run it. Calls whose user agent is Gardalor/1.0 carry a framed,
 * serialized request object in the body. Any other call is a raw request named by the first URL
 * path segment, with credentials taken from Basic auth or query values. Both paths build a
 * ClientConnectionInfo from the endpoint and headers and resolve the processor only to validate
 * the request and read its attribute. On failure they report through the error handler and return
 * null, with thread-status updates marking progress for the network threads monitor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using Gardalor;
using Gardalor.ActiveDirectory;
using Gardalor.ClientServer;
using Gardalor.Util;

public class ServerWorkCourse
{
	private string _userSessionIdentifier;

	private readonly ClientSession _context;

	private readonly ThreadsMonitor _networkThreadsMonitor;

	private readonly int _networkServerMonitorThreadId;

	private readonly IRequestProcessor _requestProcessorsFactory;

	private readonly IValueStorage _antiFlooder;

	private readonly ReadinessCheck _stopping;

	public string UserSessionIdentifier
	{
		get
		{
			return _userSessionIdentifier;
		}
		set
		{
			_userSessionIdentifier = value;
		}
	}

	public ServerWorkCourse(ClientSession context, ThreadsMonitor networkThreadsMonitor, int networkServerMonitorThreadId, IRequestProcessor requestProcessorsFactory, IValueStorage antiFlooder, ReadinessCheck stopping)
	{
		_context = context;
		_networkThreadsMonitor = networkThreadsMonitor;
		_networkServerMonitorThreadId = networkServerMonitorThreadId;
		_requestProcessorsFactory = requestProcessorsFactory;
		_antiFlooder = antiFlooder;
		_stopping = stopping;
	}

	/// <summary>
	/// A missing login or password becomes an empty string, and an absent usertype gives Internal.
	/// An unparseable usertype gives the enum's default value, because TryParse resets its out
	/// argument. A usertype of activedirectory, in any case, switches to
	/// ActiveDirectoryWithEncryptedPassword and re-encrypts the password after DecodePassword.
	/// </summary>
	public static AuthInfo CreateAuthInfo(IReadOnlyDictionary<string, string> queryString)
	{
		string login = string.Empty;
		if (queryString.ContainsKey("login"))
		{
			login = queryString["login"];
		}
		string password = string.Empty;
		if (queryString.ContainsKey("password"))
		{
			password = queryString["password"];
		}
		UserType result = UserType.Internal;
		if (queryString.ContainsKey("usertype"))
		{
			Enum.TryParse<UserType>(queryString["usertype"], true, out result);
		}
		if (result == UserType.ActiveDirectory)
		{
			result = UserType.ActiveDirectoryWithEncryptedPassword;
      password = ActiveDirectoryUser.GetEncryptedPassword(Base64Helper.DecodePassword(password));
    }
    return new AuthInfo { UserName = login, Password = password, UserType = result };
	}

	/// <summary>
	/// A CORS preflight (OPTIONS with an Origin header) never needs credentials; otherwise the
	/// processor's IsActive flag decides.
	/// </summary>
	internal static bool RequiresAuthentication(IEndpointInfo httpContext, IChannelStatus processorInfo)
	{
		if (!string.IsNullOrEmpty(httpContext.Headers["Origin"]) && httpContext.HttpMethod == "OPTIONS")
		{
			return false;
		}
		return processorInfo.IsActive;
	}

	internal IServerRequestInfo DeserializeRequest(IEndpointInfo httpContext, IResponseInfo response, NetworkType networkType, out IChannelStatus processorInfo, out IUserHolder requestContext, out IErrorHandler errorHandler)
	{
		// Exact, case-sensitive string match selects the framed protocol.
		if (httpContext.UserAgent == "Gardalor/1.0")
		{
			return DeserializeGardalorRequest(httpContext, response, networkType, out processorInfo, out requestContext, out errorHandler);
		}
		return DeserializeRawRequest(httpContext, networkType, out processorInfo, out requestContext, out errorHandler);
	}

	private IServerRequestInfo DeserializeGardalorRequest(IEndpointInfo httpContext, IResponseInfo response, NetworkType networkType, out IChannelStatus processorInfo, out IUserHolder requestContext, out IErrorHandler errorHandler)
	{
		// Cleared up front so the early returns below leave it null.
		processorInfo = null;
		_networkThreadsMonitor.UpdateStatusOfThreadById("Processing GardalorRequest", _networkServerMonitorThreadId);
		FrameSplitter splitter = new RawFrameSplitter();
		PayloadCodec codec = new IdentityPayloadCodec();
		string monitorIdHeader = httpContext.Headers["MonitorId"];
		// A missing or malformed id becomes Guid.Empty, because the TryParse result is ignored.
		Guid.TryParse(monitorIdHeader, out Guid monitorId);
		string computerIdHeader = httpContext.Headers["ComputerId"];
		Guid.TryParse(computerIdHeader, out Guid computerId);
		if (!Enum.TryParse<ClientType>(httpContext.Headers["ClientType"], out ClientType clientType))
		{
			clientType = ClientType.Unknown;
		}
		// The same splitter and codec serve for reading the request, for error replies and for the
		// stream context, so every frame shares one format.
		errorHandler = new ServerResponseHandler(_context, splitter, codec);
		IServerRequestInfo request;
		try
		{
			using (FramePayloadReader reader = new FramePayloadReader(httpContext.InputStream, splitter, codec))
			{
        request = (ServerRequest)reader.ReadPayload();
			}
		}
		catch (SerializationException innerException)
		{
			errorHandler.HandleError(new ServerRequestDeserializationException("Failed to deserialize request", innerException));
			throw;
		}
		_networkThreadsMonitor.UpdateStatusOfThreadById(string.Format("Processing GardalorRequest type:{0}", request.GetType()), _networkServerMonitorThreadId);
		IPEndPoint clientContext = httpContext.GetEndPoint();
		// The hash code of the endpoint info object serves as ContextId.
		int nClientHandle = httpContext.GetHashCode();
		ClientConnectionInfo connectionInfo = new ClientConnectionInfo(clientContext, nClientHandle, computerId, clientType, monitorId);
		// While the video archive is reported corrupted, every framed request is refused before
		// any response headers are set.
		if (VideoServerFacade.IsProviderAvailable && VideoServerFacade.ServerState == ServerStates.ArchiveFilesCorrupted)
		{
			errorHandler.HandleError(new ServerArchiveFilesCorrupted(string.Empty));
			requestContext = null;
			return null;
		}
		// Chunked multipart output, closed after the reply, with headers identifying the protocol,
		// server version and product type.
		response.SendChunked = true;
		response.KeepAlive = false;
		response.ContentType = HttpHelper.MultipartContentType;
		response.Headers.Add(HttpHelper.ProtocolVersionHeader, "1.12");
		response.Headers.Add(HttpHelper.VersionHeader, "3.6.84");
		response.Headers.Add(HttpHelper.ProductTypeHeader, ProductContext.ProductTypeInfo.Name);
		IRequestProcessor2 processor;
		try
		{
			// Only ServiceResolveException becomes an error reply; other exceptions propagate.
			processor = _requestProcessorsFactory.ValidateRequest<IServerRequestInfo>(request);
		}
		catch (Gardalor.Core.ServiceResolveException e)
		{
			// A request type with no processor is answered in the response begun above.
			errorHandler.HandleError(new ServerRequestProcessorNotFoundException(e.Message));
			requestContext = null;
			return null;
		}
		// Read from the processor's type attribute and returned to the caller.
		processorInfo = TypeAttributeExtensions.GetAttribute(processor);
		requestContext = new StreamRequestContext(connectionInfo, response.OutputStream, splitter, codec, _stopping, networkType, null);
		return request;
	}

	private IServerRequestInfo DeserializeRawRequest(IEndpointInfo httpContext, NetworkType networkType, out IChannelStatus processorInfo, out IUserHolder requestContext, out IErrorHandler errorHandler)
	{
		_networkThreadsMonitor.UpdateStatusOfThreadById("Processing RawRequest", _networkServerMonitorThreadId);
		// E.g. '/status/x' loses its leading slash to become 'status/x', then is cut to 'status';
		// '/status' gives 'status', and '/' gives an empty name.
		string text = httpContext.Url.AbsolutePath;
		int slashIndex = text.IndexOf("/", StringComparison.Ordinal);
		if (slashIndex == 0)
		{
			text = text.Substring(1, text.Length - 1);
			slashIndex = text.IndexOf("/", StringComparison.Ordinal);
		}
		if (slashIndex >= 0)
		{
			text = text.Substring(0, slashIndex);
		}
		_networkThreadsMonitor.UpdateStatusOfThreadById("Processing RawRequest type: " + text, _networkServerMonitorThreadId);
		string clientIdHeader = httpContext.Headers["ClientId"];
		// ClientId fills ComputerId, and raw calls have no monitor id, so Guid.Empty is passed.
		Guid.TryParse(clientIdHeader, out Guid clientId);
		if (!Enum.TryParse<ClientType>(httpContext.Headers["ClientType"], out ClientType clientType))
		{
			clientType = ClientType.Unknown;
		}
    IPEndPoint clientContext = httpContext.GetEndPoint();
    int nClientHandle = httpContext.GetHashCode();
		ClientConnectionInfo connectionInfo = new ClientConnectionInfo(clientContext, nClientHandle, clientId, clientType, Guid.Empty);
		SessionContext sessionContext = new SessionContext(_context, networkType, connectionInfo);
		string authorizationHeader = httpContext.Headers["Authorization"];
		AuthInfo authInfo;
		// Without an Authorization header, credentials come from the session's Headers through
		// CreateAuthInfo. With one, Basic auth is parsed, and a parseable UserType header
		// overrides its type.
		if (authorizationHeader == null)
		{
			authInfo = CreateAuthInfo(sessionContext.Headers);
		}
		else
		{
			string userTypeHeader = httpContext.Headers.Get("UserType");
      authInfo = BasicAuthParser.ParseBasicAuth(authorizationHeader);
			if (Enum.TryParse<UserType>(userTypeHeader, true, out UserType userType))
			{
				authInfo.UserType = userType;
			}
    }
    requestContext = sessionContext;
		// Checks only that a login query key or an Authorization header is present, not whether
		// the credentials are valid.
		bool credentialsOffered = httpContext.QueryString.AllKeys.Contains("login") || httpContext.Headers["Authorization"] != null;
		// Label carries whatever UserSessionIdentifier the caller set on this instance.
		ServerInfo2 request = new ServerInfo2(text, authInfo)
		{
			Label = UserSessionIdentifier
		};
		errorHandler = new HttpErrorCallback(_context);
		IRequestProcessor2 processor;
		try
		{
      processor = _requestProcessorsFactory.ValidateRequest<ServerInfo2>(request);
		}
		catch (Exception)
		{
			processorInfo = null;
			errorHandler.HandleError(new ServerRequestErrorException("Unknown request"));
			requestContext = null;
			return null;
		}
    processorInfo = TypeAttributeExtensions.GetAttribute(processor);
    // E.g. an active processor reached with neither a login key nor an Authorization header
    // records the remote address in the anti-flood store and answers 'Authentication required'. An
    // OPTIONS preflight with an Origin header passes through this check.
    if (RequiresAuthentication(httpContext, processorInfo) && !credentialsOffered)
		{
			_antiFlooder.SetValue(requestContext.RemoteAddress, processorInfo.StatusText + " : no auth data");
			ServerAuthenticationInfoNotFoundException ex = new ServerAuthenticationInfoNotFoundException("Authentication required");
			errorHandler.HandleError(ex);
			requestContext = null;
			return null;
		}
    return request;
	}
}

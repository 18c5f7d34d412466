/*
 * Turns one incoming HttpListener request into a server request, taking one of two paths by
 * User-Agent. The binary path deserializes a request object from the body, records connection
 * details from the endpoint and the MonitorId and ComputerId headers, sets the response headers
 * and returns a ResponseWriter as the context. The raw path takes an action name from the first
 * URL path segment and builds an ActionRequest from the query parameters. Both paths report status
 * to the thread monitor and hand back an error handler. A rejected request is reported first and
 * then returns null with a null context, except a deserialization failure, which is reported and
 * then rethrown.
 */
using System;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Util;

internal class HttpRequestHandler
{
	/// <summary>
	/// Copied into each ActionRequest and into the raw path's ErrorResponder, so it must be set
	/// before ResolveRequest is called.
	/// </summary>
	private string _sessionToken;
	private readonly HttpListenerContext _context;
	private readonly ThreadsMonitor _networkThreadsMonitor;
	private readonly int _networkServerMonitorThreadId;
	private readonly IRequestProcessorFactory _requestProcessorsFactory;
	private readonly IWhitelist _antiFlooder;
	private readonly ConditionCheck _stopping;

	public string SessionToken
	{
		get
		{
			return _sessionToken;
		}
		set
		{
			_sessionToken = value;
		}
	}
	
	public HttpRequestHandler( HttpListenerContext context, ThreadsMonitor networkThreadsMonitor, int networkServerMonitorThreadId, IRequestProcessorFactory requestProcessorsFactory, IWhitelist antiFlooder, ConditionCheck stopping)
	{
		_context = context;
		_networkThreadsMonitor = networkThreadsMonitor;
		_networkServerMonitorThreadId = networkServerMonitorThreadId;
		_requestProcessorsFactory = requestProcessorsFactory;
		_antiFlooder = antiFlooder;
		_stopping = stopping;
	}

	public IServerConnection ResolveRequest( HttpListenerRequest request, HttpListenerResponse response, out IFeatureFlags processorAttribute, out IRequestContext requestContext, out IErrorHandler errorHandler)
	{
		// Only this exact User-Agent takes the binary path. Any other value, including a missing
		// one, goes down the raw URL path.
		if( request.UserAgent == "GardalorCALLEVEL/1.0")
		{
			return ResolveBinaryRequest( request, response, out processorAttribute, out requestContext, out errorHandler);
		}
		return ResolveRawRequest( request, out processorAttribute, out requestContext, out errorHandler);
	}
	
	private IServerConnection ResolveBinaryRequest( HttpListenerRequest request, HttpListenerResponse response, out IFeatureFlags processorAttribute, out IRequestContext requestContext, out IErrorHandler errorHandler)
	{
		processorAttribute = null;
		_networkThreadsMonitor.UpdateStatusOfThreadById( "Processing GardalorRequest", _networkServerMonitorThreadId);
		IRequestMetadata metadata = new RequestMetadata();
		IRequestStatistics statistics = new RequestStatistics();
		Guid monitorId;
		// A missing or malformed header leaves the GUID as Guid.Empty; no error is raised.
		Guid.TryParse( request.Headers["MonitorId"], out monitorId);
		Guid computerId;
		Guid.TryParse( request.Headers["ComputerId"], out computerId);
		// The error handler is created before deserialization so that a deserialization failure
		// can be reported through it.
		errorHandler = new HttpErrorReporter( _context, metadata, statistics);
		IServerConnection serverRequest;
		try
		{
			using( RequestDeserializer deserializer = new RequestDeserializer( request.InputStream, metadata, statistics))
			{
				serverRequest = (ServerRequest)deserializer.Deserialize();
			}
		}
		catch( SerializationException ex)
		{
			errorHandler.HandleError( new ServerRequestDeserializationException("Не удалось десериализовать запрос", ex));
			// The error has already been reported, and the caller still receives the exception
			// with its original stack trace.
			throw;
		}
		ClientConnectionInfo connectionInfo = new ClientConnectionInfo
		{
			RemoteEndPoint = request.RemoteEndPoint?.ToString(),
			RequestHashCode = request.GetHashCode(),
			RemoteAddress = request.RemoteEndPoint?.Address.ToString(),
			RemotePort = request.RemoteEndPoint.Port,
			MonitorId = monitorId,
			ComputerId = computerId
		};
		// Checked after deserialization. The request is refused only when archive checking is
		// enabled and the server state marks the archive files as corrupted.
		if( ServerStatusHolder.ArchiveCheckEnabled && ServerStatusHolder.CurrentState == ServerStates.ArchiveFilesCorrupted)
		{
			errorHandler.HandleError( new ServerArchiveFilesCorrupted( string.Empty));
			requestContext = null;
			return null;
		}
		// Response headers are set here, before anything is written to OutputStream. The output is
		// chunked and the connection is not kept alive.
		response.SendChunked = true;
		response.KeepAlive = false;
		response.ContentType = HttpHeaders.ContentType;
		ServerIdentity identity = ServerIdentityProvider.Identity;
		response.Headers.Add( HttpHeaders.VendorHeader, identity.Category);
		response.Headers.Add( HttpHeaders.VersionHeader, identity.Version);
		response.Headers.Add( HttpHeaders.NameHeader, identity.Name);
		// The processor is looked up only to read its feature-flag attribute; the deserialized
		// request itself is what gets returned.
		IRequestProcessor processor = _requestProcessorsFactory.ConvertTo( serverRequest);
		processorAttribute = processor.GetProcessorAttribute();
		requestContext = new ResponseWriter( connectionInfo, response.OutputStream, metadata, statistics, _stopping, serverRequest.Credentials, null);
		return serverRequest;
	}

	private IServerConnection ResolveRawRequest( HttpListenerRequest request, out IFeatureFlags processorAttribute, out IRequestContext requestContext, out IErrorHandler errorHandler)
	{
		_networkThreadsMonitor.UpdateStatusOfThreadById( "Processing RawRequest", _networkServerMonitorThreadId);
		// AbsolutePath excludes the query. For example, "/status/details?x=1" gives
		// "/status/details"; the leading slash is stripped to "status/details", and the cut at the
		// next slash gives "status". A bare "/" gives an empty action name.
		string actionName = request.Url.AbsolutePath;
		int slashIndex = actionName.IndexOf( "/", StringComparison.Ordinal);
		if( slashIndex == 0)
		{
			actionName = actionName.Substring( 1, actionName.Length - 1);
			slashIndex = actionName.IndexOf( "/", StringComparison.Ordinal);
		}
		if( slashIndex >= 0)
		{
			actionName = actionName.Substring( 0, slashIndex);
		}
		_networkThreadsMonitor.UpdateStatusOfThreadById( string.Format("Processing RawRequest type: {0}", actionName), _networkServerMonitorThreadId);
		// Assigned before the checks so that AuthInfo and RemoteAddress can be read. It is cleared
		// back to null on every rejection below.
		IRequestContext context = ( requestContext = new HttpRequestContext( _context));
		// Checks the raw HttpListener query collection for the key, not the parsed
		// QueryParameters, and ignores the key's value.
		bool hasLogin = request.QueryString.AllKeys.Contains("login");
		ActionRequest actionRequest = new ActionRequest( actionName, context.AuthInfo) { SessionToken = SessionToken };
		errorHandler = new ErrorResponder( _context, SessionToken);
		IRequestProcessor processor;
		try
		{
			// Any failure to find a processor is reported to the client as an unknown request.
			processor = _requestProcessorsFactory.ConvertTo( actionRequest);
		}
		catch( Exception)
		{
			processorAttribute = null;
			errorHandler.HandleError( new Exception("Unknown request"));
			requestContext = null;
			return null;
		}
		processorAttribute = processor.GetProcessorAttribute();
		// Processors whose flags report IsEnabled require a login parameter. Without one, the
		// caller's address is added to the anti-flood list before the request is refused.
		if( processorAttribute.IsEnabled && !hasLogin)
		{
			_antiFlooder.AddEntry( context.RemoteAddress);
			errorHandler.HandleError( new Exception("Authentication required"));
			requestContext = null;
			return null;
		}
		return actionRequest;
	}
}

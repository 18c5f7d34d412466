/*
 * Wraps one client session for request handling. The constructor captures the session's request
 * and response, the transport type, the client connection info, and parameters parsed from the
 * request URL. These stay fixed afterwards; only User can be assigned.
 */
using System.Collections.Generic;
using Gardalor.ClientServer;

internal partial class SessionContext : IUserHolder
{
	private readonly ClientSession _session;
    private readonly IEndpointInfo _connectionInfo;
    private readonly IResponseInfo _endpoints;
    private readonly Dictionary<string, string> _headers;
    private readonly NetworkType _networkType;
    private readonly ClientConnectionInfo _requestContext;

    public ClientSession	Session { get { return _session; } }
    public IEndpointInfo ConnectionInfo { get { return _connectionInfo; } }
    public IResponseInfo Endpoints { get { return _endpoints; } }
    /// <summary>
    /// A fixed default, not derived from User or the session.
    /// </summary>
    public string GetDisplayName() { return DisplayNames.DefaultName2; }
    public Dictionary<string, string>               Headers     { get { return _headers; } }
	public Gardalor.Config.User               User { get; set; }
    public NetworkType                      GetNetworkType() { return _networkType; }
    public ClientConnectionInfo                   GetRequestContext() { return _requestContext; }
    /// <summary>
    /// ClientData and GetRequestContext return the same object; TransportType and GetNetworkType
    /// return the same value.
    /// </summary>
    public ClientConnectionInfo ClientData { get { return _requestContext; } }
    public string RemoteAddress { get { return _requestContext.RemoteAddress; } }
    public NetworkType TransportType { get { return _networkType; } }

    public SessionContext(ClientSession session, NetworkType network, ClientConnectionInfo requestContext)
	{
		_session            = session;
        _networkType        = network;
        _connectionInfo     = session.Request;
        _endpoints          = session.Response;
		// Despite the name, Headers holds what is parsed from the URL's path and query, not HTTP
		// headers. It is parsed once, here, at construction.
		_headers            = HttpRequestParamsParser.ParseQuery(session.Request.Url.PathAndQuery);
        _requestContext     = requestContext;
	}
}

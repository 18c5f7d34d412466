/*
 * Describes a connected client and implements the user holder for the URL-based request path.
 * ClientInfo flattens an IP endpoint into strings and a port number when built. RawRequestHandler
 * takes the request and response from the shared client context and copies the query string into a
 * dictionary that credential parsing reads.
 */
using System;
using System.Collections.Generic;
using System.Net;
using Gardalor.ClientServer;
using Gardalor.Config;

public class ClientInfo
{
    public string EndPoint;
    public int ThreadId;
    public string Address;
    public int Port;
    public Guid MonitorId;
    public Guid ClientId;
    public ClientType ClientType;

    /// <summary>
    /// endPoint must not be null; EndPoint keeps the address-and-port text, while Address keeps
    /// only the address text and Port the number.
    /// </summary>
    public ClientInfo(IPEndPoint endPoint, int threadId, Guid clientId, ClientType clientType, Guid monitorId)
    {
        EndPoint = endPoint.ToString();
        ThreadId = threadId;
        Address = endPoint.Address.ToString();
        Port = endPoint.Port;
        MonitorId = monitorId;
        ClientId = clientId;
        ClientType = clientType;
    }
}

internal class RawRequestHandler : IUserHolder
{
    private readonly ClientContext _context;
    private readonly IEndpointInfo _request;
    private readonly IFileWriter _response;
    private readonly Dictionary<string, string> _headers;
    private readonly Gardalor.ClientServer.NetworkType _networkType;
    private readonly ClientInfo _clientInfo;

    public ClientContext Context => _context;
    public IEndpointInfo Request => _request;
    public IFileWriter Response => _response;

    public string ClientAddress()
    {
        return GetClientInfo().Address;
    }

    /// <summary>
    /// Despite the name, filled from the query string, not from HTTP headers.
    /// </summary>
    public Dictionary<string, string> Headers => _headers;

    public User User
    {
        get;
        set;
    }

    public Gardalor.ClientServer.NetworkType NetworkType()
    {
        return _networkType;
    }

    public ClientInfo GetClientInfo()
    {
        return _clientInfo;
    }

    /// <summary>
    /// Request and response are read from the context once, so later changes to the context's
    /// properties are not seen here.
    /// </summary>
    public RawRequestHandler(ClientContext context, Gardalor.ClientServer.NetworkType networkType, ClientInfo clientInfo)
    {
        _context = context;
        _networkType = networkType;
        _request = context.Request;
        _response = context.Response;
        _headers = HeaderDictionaryHelper.ToDictionary(context.Request.QueryString);
        _clientInfo = clientInfo;
    }
}

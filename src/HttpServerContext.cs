/*
 * Server context that pairs a request source and a response target with a network type. All three
 * are fixed at construction and returned unchanged by the getters.
 */
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.Network;
using Gardalor.Sessions;
using CommonTools;

public class HttpServerContext : ServerContextBase
{
    private readonly IEndpointProvider _request;
    private readonly IHostController _response;
    private readonly NetworkType _networkType;

    public HttpServerContext(IEndpointProvider request, IHostController response, NetworkType networkType)
    {
        this._request = request;
        this._response = response;
        this._networkType = networkType;
    }

    public IEndpointProvider GetRequest()
    {
        return this._request;
    }

    public IHostController GetResponse()
    {
        return this._response;
    }

    public NetworkType GetNetworkType()
    {
        return this._networkType;
    }
}

/// <summary>
/// Client session that bundles a request, a response and a network type given at construction. The
/// overrides return those same readonly values, so they stay fixed for the session's lifetime.
/// </summary>
public class NetworkContext : ClientSession
{
    public NetworkContext(IEndpointInfo request, IResponseInfo response, Gardalor.ClientServer.NetworkType networkType)
    {
        _request = request;
        _response = response;
        _networkType = networkType;
    }

    public override IEndpointInfo GetRequest()
    {
        return _request;
    }

    public override IResponseInfo GetResponse()
    {
        return _response;
    }

    public override Gardalor.ClientServer.NetworkType GetNetworkType()
    {
        return _networkType;
    }

    private readonly IEndpointInfo _request;
    private readonly IResponseInfo _response;
    private readonly Gardalor.ClientServer.NetworkType _networkType;
}

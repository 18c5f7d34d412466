/// <summary>
/// One client connection as a network server hands it to its worker: the request, the response and
/// the transport it came in on. NetworkContext is the one the servers create.
/// </summary>
public abstract class ClientSession
{
    public abstract IEndpointInfo GetRequest();

    public abstract IResponseInfo GetResponse();

    public abstract Gardalor.ClientServer.NetworkType GetNetworkType();

    public IEndpointInfo Request
    {
        get { return GetRequest(); }
    }

    public IResponseInfo Response
    {
        get { return GetResponse(); }
    }

    public Gardalor.ClientServer.NetworkType TransportType
    {
        get { return GetNetworkType(); }
    }
}

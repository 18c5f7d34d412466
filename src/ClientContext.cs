/// <summary>
/// One accepted client request: what it asked, where the answer goes and which network it came
/// over.
/// </summary>
public class ClientContext
{
    private readonly IEndpointInfo _request;
    private readonly IFileWriter _response;
    private readonly Gardalor.ClientServer.NetworkType _networkType;

    public IEndpointInfo Request => _request;
    public IFileWriter Response => _response;
    public Gardalor.ClientServer.NetworkType NetworkType => _networkType;

    public ClientContext(IEndpointInfo request, IFileWriter response, Gardalor.ClientServer.NetworkType networkType)
    {
        _request = request;
        _response = response;
        _networkType = networkType;
    }
}

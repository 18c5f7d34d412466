/*
 * Holds the per-connection state for a request on the framed protocol path. That state is the
 * client info, the output stream, the shared frame serializer and byte transform, the stop signal
 * and the network type, all fixed at construction. Only User can change afterwards.
 */
using System.IO;
using Gardalor.Config;

public class GardalorRequestHandler : IUserHolder
{
    private readonly ClientInfo _clientInfo;
    private readonly Stream _responseStream;
    private readonly FrameSerializerBase _requestSession;
    private readonly ByteTransformBase _responseSession;
    private readonly IStopSignal _stopSignal;
    private readonly IRequest _request;
    private readonly Gardalor.ClientServer.NetworkType _networkType;

    public ClientInfo GetClientInfo()
    {
        return _clientInfo;
    }

    public Stream ResponseStream => _responseStream;
    public FrameSerializerBase RequestSession => _requestSession;
    public ByteTransformBase ResponseSession => _responseSession;
    public IStopSignal StopSignal => _stopSignal;
    public IRequest Request => _request;

    public string ClientAddress()
    {
        return GetClientInfo().Address;
    }

    /// <summary>
    /// Nothing in this class sets it, so it stays null until a caller assigns it.
    /// </summary>
    public User User
    {
        get;
        set;
    }

    public Gardalor.ClientServer.NetworkType NetworkType()
    {
        return _networkType;
    }

    /// <summary>
    /// request defaults to null, and the dispatcher passes null explicitly, so Request can be null.
    /// </summary>
    public GardalorRequestHandler(ClientInfo clientInfo, Stream responseStream, FrameSerializerBase requestSession, ByteTransformBase responseSession, IStopSignal stopSignal, Gardalor.ClientServer.NetworkType networkType, IRequest request = null)
    {
        _clientInfo = clientInfo;
        _responseStream = responseStream;
        _requestSession = requestSession;
        _responseSession = responseSession;
        _stopSignal = stopSignal;
        _networkType = networkType;
        _request = request;
    }
}

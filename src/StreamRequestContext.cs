/*
 * Bundles what a stream-based request handler needs: the client connection info, the input stream,
 * the frame splitter, payload codec and readiness check objects, the transport type, and
 * optionally a target server. All fields are fixed at construction; only User can be assigned.
 */
using System.IO;
using Gardalor.ClientServer;

public class StreamRequestContext : IUserHolder
{
    private readonly ClientConnectionInfo _requestContext;
    private readonly Stream _inputStream;
    private readonly FrameSplitter _protocol;
    private readonly PayloadCodec _logger;
    private readonly ReadinessCheck _format;
    private readonly IServerRequestInfo _server;
    private readonly NetworkType _networkType;

    public ClientConnectionInfo GetRequestContext() { return _requestContext; }
    public Stream InputStream { get { return _inputStream; } }
    public FrameSplitter Protocol { get { return _protocol; } }
    /// <summary>
    /// Logger returns the PayloadCodec passed as the constructor's logger argument, and Format
    /// returns the ReadinessCheck.
    /// </summary>
    public PayloadCodec Logger { get { return _logger; } }
    public ReadinessCheck Format { get { return _format; } }
    public IServerRequestInfo Server { get { return _server; } }
    /// <summary>
    /// A fixed default, not derived from User.
    /// </summary>
    public string GetDisplayName() { return DisplayNames.DefaultName2; }
    public Gardalor.Config.User User { get; set; }
    public NetworkType GetNetworkType() { return _networkType; }
    public ClientConnectionInfo ClientData { get { return _requestContext; } }
    public string RemoteAddress { get { return _requestContext.RemoteAddress; } }
    public NetworkType TransportType { get { return _networkType; } }

    /// <summary>
    /// server defaults to null, so Server may be null. The stream is only stored: this class is not
    /// IDisposable and never closes it.
    /// </summary>
    public StreamRequestContext(ClientConnectionInfo requestContext, Stream inputStream, FrameSplitter protocol, PayloadCodec logger, ReadinessCheck format, NetworkType network, IServerRequestInfo server = null)
    {
        _requestContext = requestContext;
        _inputStream = inputStream;
        _protocol = protocol;
        _logger = logger;
        _format = format;
        _networkType = network;
        _server = server;
    }
}

/*
 * Bundles the objects that belong to one connection and exposes them through IRequestContext. The
 * constructor stores every argument as given, and the object never changes afterwards.
 * RemoteAddress asks the Server bus each time it is called, and Credentials returns the stored
 * auth info.
 */
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Config;

public class ConnectionSession : IRequestContext
{
    private readonly IEventBus _server;
    private readonly System.IO.Stream _dataStream;
    private readonly FrameSplitter _options;
    private readonly ByteArrayTransformer _handler;
    private readonly ConditionProvider _limits;
    private readonly IChannelInfo _endpoint;
    private readonly AuthInfo _credentials;

    public IEventBus Server
    {
        get { return _server; }
    }

    public System.IO.Stream DataStream
    {
        get { return _dataStream; }
    }

    public FrameSplitter Options
    {
        get { return _options; }
    }

    public ByteArrayTransformer Handler
    {
        get { return _handler; }
    }

    public ConditionProvider Limits
    {
        get { return _limits; }
    }

    public IChannelInfo Endpoint
    {
        get { return _endpoint; }
    }

    /// <summary>
    /// Not cached: each call reads Server.RemoteAddress anew, so a null server makes it throw.
    /// </summary>
    public string RemoteAddress()
    {
        return Server.RemoteAddress;
    }

    public AuthInfo Credentials()
    {
        return _credentials;
    }

    /// <summary>
    /// No argument is checked for null; endpoint is optional and stays null when omitted.
    /// </summary>
    public ConnectionSession(
        IEventBus server,
        System.IO.Stream dataStream,
        FrameSplitter options,
        ByteArrayTransformer handler,
        ConditionProvider limits,
        AuthInfo credentials,
        IChannelInfo endpoint = null)
    {
        _server = server;
        _dataStream = dataStream;
        _options = options;
        _handler = handler;
        _limits = limits;
        _endpoint = endpoint;
        _credentials = credentials;
    }
}

/*
 * Sends one server request over a peer link and then exposes the reply as a payload stream. The
 * constructor reserves a channel id and subscribes to peer messages. It sends an initialize
 * message, the request split into framed payload messages, and a close-stream message, then blocks
 * until the handler signals a matching initialize response or the timeout expires. After the
 * response headers are checked, a FramePayloadReader reads the first payload, which must be
 * ServerResponseOk; later GetPayload calls read further payloads. Dispose detaches the handler,
 * releases the reader and event, and hands the channel id back.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using Gardalor;
using Gardalor.ClientServer;
using Gardalor.ClientServer.ClientLib;
using Gardalor.CloudIntegration.PeerToPeer;

internal class PeerServerConnection : IDisposable, IPayloadHolder
{
    private readonly ServerRequest _serverRequest;
    private readonly IPeerConnection _preCloud;
    private readonly IBytesMemoryManager _bytesMemoryManager;
    /// <summary>
    /// Together with _requestId this identifies the exchange; incoming messages are accepted only
    /// when both ids match.
    /// </summary>
    private readonly int _channelId;
    private readonly Guid _requestId;
    private readonly int _readTimeoutMs;
    private PeerResponseData _peerResponse;
    private FramePayloadReader _payloadReader;

    private bool _isConnectionClosed;

    private string _userAgent;
    private string _applicationName;
    private string _versionName;
    /// <summary>
    /// Starts unset; the message handler sets it when the response arrives, and WaitPeerResponse
    /// blocks on it.
    /// </summary>
    private readonly ManualResetEvent _responseReceived = new ManualResetEvent(false);

    public PeerServerConnection(ServerRequest serverRequest, IPeerConnection preCloud, IBytesMemoryManager bytesMemoryManager)
    {
        _serverRequest = serverRequest;
        _preCloud = preCloud;
        _bytesMemoryManager = bytesMemoryManager;
        // The channel id is taken from the local peer here and returned to it in Dispose through
        // SetChannelId.
        _channelId = preCloud.LocalPeer.GetFreeChannelId();
        _requestId = serverRequest.Id;

        // The handler is attached before anything is sent, so a response that arrives quickly is
        // still caught.
        preCloud.ConnectedChanged += PreCloudOnMessageReceived;

        // A zero or negative request timeout falls back to 60000 ms; for example TimeoutMs = 0
        // gives 60000, while TimeoutMs = 5000 stays 5000.
        _readTimeoutMs = serverRequest.TimeoutMs > 0 ? serverRequest.TimeoutMs : 60000;
        try
        {
            this.SendUnanonymousPreRequest(serverRequest);
        }
        catch
        {
            // On any failure during the exchange the handler is detached and the channel id
            // returned before rethrowing, because the caller never receives this object to
            // dispose.
            this.Dispose();
            throw;
        }
    }

    public bool IsCancelled
    {
        get { return _isConnectionClosed; }
        set { _isConnectionClosed = value; }
    }

    /// <summary>
    /// This and the next two properties expose the strings that CheckPeerResponse fills; see there
    /// for which response header each one holds.
    /// </summary>
    public string SessionToken
    {
        get { return _userAgent; }
        set { _userAgent = value; }
    }

    public string ClientName2
    {
        get { return _applicationName; }
        set { _applicationName = value; }
    }

    public string ProtocolVersion
    {
        get { return _versionName; }
        set { _versionName = value; }
    }

    /// <summary>
    /// If the constructor threw before the reader was created, _payloadReader is null here and is
    /// skipped, so the channel id is still returned.
    /// </summary>
    public void Dispose()
    {
        _preCloud.ConnectedChanged -= PreCloudOnMessageReceived;

        if (_payloadReader != null)
        {
            _payloadReader.Dispose();
        }

        _responseReceived.Dispose();

        // The channel id goes back last, after the handler has been detached, so no further
        // messages for it reach this object.
        _preCloud.LocalPeer.SetChannelId(_channelId);
    }

    public object GetPayload()
    {
        // _payloadReader is set only at the end of a successful constructor; each call reads the
        // next payload after the initial status payload.
        return _payloadReader.ReadPayload();
    }

    public byte[] GetPayloadBytes()
    {
        return _payloadReader.ReadBytes();
    }

    public void ClearPayload()
    {
        // Only sends a close-stream message for this channel and request; the reader and the
        // channel id stay held until Dispose.
        var closeMessage = new CloseStreamPeerMessage(_channelId, _requestId);
        _preCloud.Send(closeMessage);
    }

    private void SendUnanonymousPreRequest(ServerRequest serverRequest)
    {
        PeerRequestData peerRequestData = this.CreatePeerRequestData();

        // Messages on the channel go out in this order: initialize, payload parts, close stream;
        // the response is awaited only after the whole request has been sent.
        this.SendInitializeRequestPeerMessage(peerRequestData);

        // The same splitter and codec are later handed to FramePayloadReader, so the reply is read
        // with the same framing and encoding as the request.
        var splitter = new RawFrameSplitter();
        var codec = new IdentityPayloadCodec();
        this.SendPayloadPeerMessages(serverRequest, splitter, codec);
        this.SendCloseStreamPeerMessage();

        var requestWriter = new PeerRequestWriter(_bytesMemoryManager, _preCloud, _channelId, _requestId);
        requestWriter.ReadTimeout = _readTimeoutMs;
        // If the wait times out or the header check throws, the writer is disposed here; after
        // success it is owned by _payloadReader, which Dispose releases.
        try
        {
            PeerResponseData peerResponse = this.WaitPeerResponse();
            this.CheckPeerResponse(peerResponse);
        }
        catch
        {
            requestWriter.Dispose();
            throw;
        }

        _payloadReader = new FramePayloadReader(requestWriter, splitter, codec);
        // The first payload is a status: ServerResponseOk ends construction normally,
        // ServerResponseError rethrows the server's exception, and anything else becomes a
        // ServerConnectionException.
        object response = _payloadReader.ReadPayload();
        if (response is ServerResponseOk)
        {
            return;
        }

        var responseError = response as ServerResponseError;
        if (responseError != null)
        {
            throw responseError.Exception;
        }

        throw new ServerConnectionException(Localization.Strings.ClientLib.UnknownErrorWhileReadingData);
    }

    private PeerRequestData CreatePeerRequestData()
    {
        var peerRequestData = new PeerRequestData();
        peerRequestData.Method = "POST";
        peerRequestData.UserAgent = "Gardalor/1.0";
        peerRequestData.Headers.Add("RequestId", _serverRequest.Id.ToString());
        if (AppEnvironment.IsOverrideEnabled)
        {
            peerRequestData.Headers.Add("ClientType", ClientType.Desktop.ToString());
        }

        peerRequestData.Headers.Add(HttpHelper.ProtocolVersionHeader, "1.12");
        peerRequestData.Headers.Add(HttpHelper.VersionHeader, "3.6.84");
        peerRequestData.Headers.Add(HttpHelper.ProductTypeHeader, ProductContext.ProductTypeInfo.Name);

        // Session ids are added as headers only when they are not Guid.Empty.
        var monitorId = ServerConnection.ClientSessionId;
        if (monitorId != Guid.Empty)
        {
            peerRequestData.Headers.Add("MonitorId", monitorId.ToString());
        }

        var computerId = ServerConnection.ServerSessionId;
        if (computerId != Guid.Empty)
        {
            peerRequestData.Headers.Add("ComputerId", computerId.ToString());
        }

        peerRequestData.LocalEndPoint = _preCloud.RelayEndPoint;
        peerRequestData.RemoteEndPoint = _preCloud.LocalEndPoint;
        peerRequestData.ContentEncoding = System.Text.Encoding.UTF8;
        peerRequestData.ContentType = "text";
        peerRequestData.RawUrl = string.Empty;
        peerRequestData.Url = new Uri("p2p://" + _preCloud.RelayEndPoint + "/");
        return peerRequestData;
    }

    private void SendInitializeRequestPeerMessage(PeerRequestData peerRequestData)
    {
        var initializeRequestPeerMessage = new InitializeRequestPeerMessage(_channelId, _requestId, peerRequestData);
        _preCloud.Send(initializeRequestPeerMessage);
    }

    private void SendPayloadPeerMessages(ServerRequest serverRequest, FrameSplitter splitter, PayloadCodec codec)
    {
        // Every part is encoded before any is sent, so an encoding failure stops the request
        // before a single payload message goes out.
        List<ReusableArray<byte>> parts = splitter.Split(serverRequest);

        var encodedParts = new List<ReusableArray<byte>>();
        foreach (var part in parts)
        {
            encodedParts.Add(codec.Encode(part));
        }

        foreach (var encodedPart in encodedParts)
        {
            // Each message is the part header followed by the encoded bytes; for example a 10-byte
            // header and a 100-byte part give a 110-byte message, copied from encodedPart.Data
            // starting at its Offset.
            byte[] header = HttpHelper.GetPartHeader(encodedPart);
            byte[] messageData = new byte[header.Length + encodedPart.Length];
            Buffer.BlockCopy(header, 0, messageData, 0, header.Length);
            Buffer.BlockCopy(encodedPart.Data, encodedPart.Offset, messageData, header.Length, encodedPart.Length);

            var payloadPeerMessage = new PayloadPeerMessage(_channelId, _requestId, messageData);
            _preCloud.Send(payloadPeerMessage);
        }
    }

    private void SendCloseStreamPeerMessage()
    {
        var closeMessage = new CloseStreamPeerMessage(_channelId, _requestId);
        _preCloud.Send(closeMessage);
    }

    private void PreCloudOnMessageReceived(object o, PeerMessageEventArgs args)
    {
        try
        {
            var peerMessageBase = args.Message;
            // Messages for another channel or request, and any message other than an initialize
            // response, are ignored; exceptions are logged instead of being thrown back into the
            // peer link's event.
            var messageIsForMe = peerMessageBase.ChannelId == _channelId && peerMessageBase.RequestId == _requestId;
            if (!messageIsForMe)
            {
                return;
            }

            var initializeResponsePeerMessage = peerMessageBase as InitializeResponsePeerMessage;
            if (initializeResponsePeerMessage == null)
            {
                return;
            }

            // The response is stored before Set, so the waiting thread can read it as soon as it
            // wakes.
            _peerResponse = initializeResponsePeerMessage.PeerResponseData;
            _responseReceived.Set();
        }
        catch (Exception e)
        {
            LogHost.LogException(e, "Error on ProcessMessageReceived in PeerServerConnection");
        }
    }

    private PeerResponseData WaitPeerResponse()
    {
        // WaitOne returns false when the timeout elapses first, which becomes a
        // PeerConnectionException.
        if (!_responseReceived.WaitOne(_readTimeoutMs))
        {
            throw new PeerConnectionException("Response not received. Close connection by timeout");
        }
        return _peerResponse;
    }

    private void CheckPeerResponse(PeerResponseData response)
    {
        // When both the protocol version and version headers are non-empty, the version header
        // goes to _applicationName, the protocol version header to _userAgent and the product type
        // header to _versionName. The same values are copied to static ServerConnection
        // properties; otherwise those static properties are set to null and the instance fields
        // keep their previous values.
        bool hasProtocolVersion = !string.IsNullOrEmpty(response.Headers[HttpHelper.ProtocolVersionHeader]);
        bool hasVersion = !string.IsNullOrEmpty(response.Headers[HttpHelper.VersionHeader]);

        if (hasProtocolVersion && hasVersion)
        {
            _applicationName = response.Headers[HttpHelper.VersionHeader];
            _userAgent = response.Headers[HttpHelper.ProtocolVersionHeader];
            _versionName = response.Headers[HttpHelper.ProductTypeHeader];
            ServerConnection.SerializerVersion = _applicationName;
            ServerConnection.ApplicationName = _userAgent;
            ServerConnection.ServiceEndpoint = _versionName;
        }
        else
        {
            ServerConnection.SerializerVersion = null;
            ServerConnection.ApplicationName = null;
            ServerConnection.ServiceEndpoint = null;
        }
    }
}

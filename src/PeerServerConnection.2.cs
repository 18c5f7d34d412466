/*
 * Runs one request/response exchange with a server over a peer-to-peer channel and then serves
 * response messages to the caller. The constructor takes a channel id, subscribes to the
 * connection's Connected event, and runs Initialize. Initialize sends an initialize message, the
 * framed request payload and a close-stream message, then blocks until OnPeerMessageReceived hands
 * over the matching response headers. The first framed message must be ServerResponseOk; after
 * that, GetPayload and GetPayloadBytes read further messages through the shared FrameReader.
 * Dispose unsubscribes, disposes the reader and wait handle, and returns the channel id.
 */
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.ClientServer.ClientLib;
using Gardalor.CloudIntegration;
using Gardalor.CloudIntegration.PeerToPeer;
using System;
using System.Text;
using System.Threading;

internal partial class PeerServerConnection : IDisposable, IPayloadReader
{
  private readonly ServerRequest request;
  private readonly IPeerConnection peerConnection;
  private readonly IBytesMemoryManager memoryManager;
  private readonly int channelId;
  private readonly Guid requestId;
  /// <summary>
  /// Set by OnPeerMessageReceived on the event-raising thread and awaited by WaitForResponse;
  /// responseData is written before Set so the waiter sees it.
  /// </summary>
  private readonly ManualResetEvent responseReceivedEvent = new ManualResetEvent(false);
  private readonly int timeoutMs;
  private PeerResponseData responseData;
  private FrameReader frameReader;
  private bool isCompleted;
  private string errorText;
  private string statusText;
  private string contentText;

  public PeerServerConnection(
    ServerRequest request,
    IPeerConnection peerConnection,
    IBytesMemoryManager memoryManager)
  {
    this.request = request;
    this.peerConnection = peerConnection;
    this.memoryManager = memoryManager;
    // The id is allocated here and must be released exactly once, either in the catch below or in
    // Dispose.
    this.channelId = this.peerConnection.PeerInfo.AllocateChannelId();
    this.requestId = request.Id;
    // Subscribes before Initialize sends anything, so a response that arrives quickly is not
    // missed.
    this.peerConnection.Connected += new EventHandler<PeerMessageEventArgs>(this.OnPeerMessageReceived);
    // A zero or negative request timeout falls back to 60000 ms, which is used for both the header
    // wait and stream reads.
    this.timeoutMs = request.TimeoutMs > 0 ? request.TimeoutMs : 60000;
    try
    {
      this.Initialize(request);
    }
    catch
    {
      // Undoes each step taken so far, because a constructor that throws returns no object for the
      // caller to Dispose.
      this.peerConnection.Connected -= new EventHandler<PeerMessageEventArgs>(this.OnPeerMessageReceived);
      this.responseReceivedEvent.Dispose();
      this.peerConnection.PeerInfo.ReleaseChannelId(this.channelId);
      throw;
    }
  }

  public bool IsCompleted
  {
    get => this.isCompleted;
    set => this.isCompleted = value;
  }

  public string ErrorText
  {
    get => this.errorText;
    set => this.errorText = value;
  }

  public string StatusText
  {
    get => this.statusText;
    set => this.statusText = value;
  }

  public string ContentText
  {
    get => this.contentText;
    set => this.contentText = value;
  }

  public void Dispose()
  {
    this.peerConnection.Connected -= new EventHandler<PeerMessageEventArgs>(this.OnPeerMessageReceived);
    this.frameReader.Dispose();
    this.responseReceivedEvent.Dispose();
    this.peerConnection.PeerInfo.ReleaseChannelId(this.channelId);
  }

  public object GetPayload() => this.frameReader.ReadMessage();

  public byte[] GetPayloadBytes() => this.frameReader.ReadRawBytes();

  /// <summary>
  /// Sends a close-stream message on the same channel and request id; the channel id stays
  /// allocated until Dispose.
  /// </summary>
  public void Release()
  {
    CloseStreamPeerMessage closeMessage = new CloseStreamPeerMessage(this.channelId, this.requestId);
    this.peerConnection.SendPeerMessage((PeerMessageBase) closeMessage);
  }

  private void Initialize(ServerRequest serverRequest)
  {
    // Order matters: initialize message, payload parts, then close-stream, all before waiting for
    // any reply.
    PeerRequestData requestData = this.CreateRequestData();
    this.SendInitializeRequest(requestData);
    // The same serializer and pass-through transform instances are used to write the request and
    // later to read the response.
    FrameSerializer serializer = new FrameSerializer();
    IdentityByteTransform compressor = new IdentityByteTransform();
    this.SendRequestPayload(serverRequest, serializer, compressor);
    this.SendCloseStream();
    PeerRequestWriter stream = new PeerRequestWriter(this.memoryManager, this.peerConnection, this.channelId, this.requestId);
    stream.ReadTimeout = this.timeoutMs;
    try
    {
      // Throws PeerConnectionException if no matching InitializeResponsePeerMessage arrives within
      // timeoutMs.
      PeerResponseData responseData = this.WaitForResponse();
      this.ProcessResponseHeaders(responseData);
      this.frameReader = new FrameReader(stream, serializer, compressor);
      object obj = this.frameReader.ReadMessage();
      if (obj is ServerResponseOk)
        return;
      if (obj is ServerResponseError serverResponseError)
        throw serverResponseError.Exception;
      // Reached when the first message is neither ServerResponseOk nor ServerResponseError.
      throw new ServerConnectionException(Localization.Strings.ClientLib.UnknownErrorWhileReadingData);
    }
    catch
    {
      // The reader stream is disposed only on failure; on success the FrameReader takes it over,
      // and Dispose later disposes the reader.
      stream.Dispose();
      throw;
    }
  }

  private PeerRequestData CreateRequestData()
  {
    PeerRequestData peerRequestData = new PeerRequestData();
    peerRequestData.Method = "POST";
    peerRequestData.UserAgent = "Gardalor/1.0";
    peerRequestData.Headers.Add("RequestId", this.request.Id.ToString());
    if (AppEnvironment.IsOperatorMode)
      peerRequestData.Headers.Add("ClientType", ClientType.Desktop.ToString());
    peerRequestData.Headers.Add(NetworkHelper.ProtocolVersionHeader, "1.12");
    peerRequestData.Headers.Add(NetworkHelper.VersionHeader, "3.5.34");
    peerRequestData.Headers.Add(NetworkHelper.ProductTypeHeader, ProductTypeAccessor.ProductType.Name);
    // The MonitorId and ComputerId headers are added only when the shared ids are not Guid.Empty.
    Guid monitorId = ServerStreamConnection.DefaultServerId;
    if (monitorId != Guid.Empty)
      peerRequestData.Headers.Add("MonitorId", monitorId.ToString());
    Guid computerId = ServerStreamConnection.DefaultChannelId;
    if (computerId != Guid.Empty)
      peerRequestData.Headers.Add("ComputerId", computerId.ToString());
    peerRequestData.LocalEndPoint = peerConnection.RelayEndPoint;
    peerRequestData.RemoteEndPoint = peerConnection.LocalEndPoint;
    peerRequestData.ContentEncoding = Encoding.UTF8;
    peerRequestData.ContentType = "text";
    peerRequestData.RawUrl = string.Empty;
    peerRequestData.Url = new Uri(string.Format("p2p://{0}/", (object) this.peerConnection.RelayEndPoint));
    return peerRequestData;
  }

  private void SendInitializeRequest(PeerRequestData requestData)
  {
    InitializeRequestPeerMessage peerMessage = new InitializeRequestPeerMessage(this.channelId, this.requestId, requestData);
    this.peerConnection.SendPeerMessage((PeerMessageBase) peerMessage);
  }

  private void SendRequestPayload(
    ServerRequest serverRequest,
    FrameSerializerBase serializer,
    ByteTransformBase compressor)
  {
    // Each serialized chunk is run through the transform, then sent as its own PayloadPeerMessage
    // with a part header in front.
    var bufferChunks = serializer.Serialize(serverRequest);
    var compressedChunks = new ReusableArray<byte>[bufferChunks.Count];
    for (var index = 0; index < bufferChunks.Count; ++index)
      compressedChunks[index] = compressor.Transform(bufferChunks[index]);
    for (var index = 0; index < compressedChunks.Length; ++index)
    {
      byte[] numArray = NetworkHelper.BuildPartHeader(compressedChunks[index]);
      // The message buffer is header then chunk bytes; a 4-byte header with a 100-byte chunk gives
      // 104 bytes, with the chunk copied from its Offset.
      byte[] buffer = new byte[numArray.Length + compressedChunks[index].Length];
      Buffer.BlockCopy((Array) numArray, 0, (Array) buffer, 0, numArray.Length);
      Buffer.BlockCopy((Array) compressedChunks[index].Data, compressedChunks[index].Offset, (Array) buffer, numArray.Length, compressedChunks[index].Length);
      PayloadPeerMessage peerMessage = new PayloadPeerMessage(this.channelId, this.requestId, buffer);
      this.peerConnection.SendPeerMessage((PeerMessageBase) peerMessage);
    }
  }

  private void SendCloseStream()
  {
    CloseStreamPeerMessage closeMessage = new CloseStreamPeerMessage(this.channelId, this.requestId);
    this.peerConnection.SendPeerMessage((PeerMessageBase) closeMessage);
  }

  private PeerResponseData WaitForResponse()
  {
    if (!this.responseReceivedEvent.WaitOne(this.timeoutMs))
      throw new PeerConnectionException("Response not received. Close connection by timeout");
    return this.responseData;
  }

  private void ProcessResponseHeaders(PeerResponseData responseData)
  {
    // Only when both the protocol-version and version headers are non-empty are three header
    // values copied into this instance and the static ServerStreamConnection properties.
    bool idIsNotNullOrEmpty = !string.IsNullOrEmpty(responseData.Headers[NetworkHelper.ProtocolVersionHeader]);
    bool machineIsNotNullOrEmpty = !string.IsNullOrEmpty(responseData.Headers[NetworkHelper.VersionHeader]);
    if (idIsNotNullOrEmpty && machineIsNotNullOrEmpty)
    {
      ClientLogin = responseData.Headers[NetworkHelper.VersionHeader];
      ClientCertificateHash = responseData.Headers[NetworkHelper.ProtocolVersionHeader];
      SessionTokenValue = responseData.Headers[NetworkHelper.ProductTypeHeader];
      ServerStreamConnection.ServerVersion = ClientLogin;
      ServerStreamConnection.SessionToken = ClientCertificateHash;
      ServerStreamConnection.UserLogin = SessionTokenValue;
    }
    else
    {
      // Any other response clears the static values, so they always reflect the most recent peer
      // handshake.
      ServerStreamConnection.ServerVersion = (string) null;
      ServerStreamConnection.SessionToken = (string) null;
      ServerStreamConnection.UserLogin = (string) null;
    }
  }

  private void OnPeerMessageReceived(object sender, PeerMessageEventArgs e)
  {
    try
    {
      PeerMessageBase input = e.Message;
      // Ignores messages for other channels or requests and any type other than
      // InitializeResponsePeerMessage; a later match would overwrite responseData and Set again.
      if (input.ChannelId != this.channelId || input.RequestId != this.requestId || !(input is InitializeResponsePeerMessage responsePeerMessage))
        return;
      this.responseData = responsePeerMessage.PeerResponseData;
      this.responseReceivedEvent.Set();
    }
    catch (Exception ex)
    {
      ErrorLogger.LogError(ex, "Error on ProcessMessageReceived in PeerServerConnection");
    }
  }
}

/*
 * Write-only stream that sends a response over a peer connection, with every message tagged with
 * one channel id and request id. The first Write or BeginWrite sends an initialize message that
 * carries Response, so Response must be set before writing. Each write then sends a copy of its
 * bytes as a payload message. A BeginWrite callback runs once the connection reports a status
 * change for that message's id, and Close sends a single close message.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading.Tasks;
using Gardalor.CloudIntegration.PeerToPeer;

public class PeerListenerContext : Stream
{
    /// <summary>
    /// Pending BeginWrite callbacks keyed by message id; OnMessageStatusChanged removes and invokes
    /// them.
    /// </summary>
    private readonly ConcurrentDictionary<Guid, Action> _writeCallbacks = new ConcurrentDictionary<Guid, Action>();
    private readonly IPeerConnection _connection;
    private readonly int _channelId;
    private readonly Guid _requestId;
    private bool _isClosed;
    private bool _isInitialized;

    public PeerListenerContext(IPeerConnection connection, int channelId, Guid requestId)
    {
        _connection = connection;
        _channelId = channelId;
        _requestId = requestId;
        _connection.StatusChanged += OnMessageStatusChanged;
    }

    public PeerResponseData Response { get; set; }

    /// <summary>
    /// These are get-only with no initializer, so CanRead and CanSeek are false and Length is 0.
    /// </summary>
    public override bool CanRead { get; }

    public override bool CanSeek { get; }

    public override bool CanWrite { get; } = true;

    public override long Length { get; }

    public override long Position { get; set; }

    /// <summary>
    /// The flag ensures that repeated Close calls send only one close message, and base.Close runs
    /// Dispose(true), which unsubscribes from StatusChanged.
    /// </summary>
    public override void Close()
    {
        if (_isClosed)
            return;

        _isClosed = true;
        var message = new CloseStreamPeerMessage(_channelId, _requestId);
        _connection.Send(message);
        base.Close();
    }

    public void SendRedirectRequest(string url)
    {
        var message = new RedirectRequestPeerMessage(_channelId, _requestId, url);
        _connection.Send(message);
    }

    public override void Write(byte[] buffer, int offset, int count)
    {
        EnsureInitialized();
        PeerMessageBase message = CreatePayloadMessage(buffer, offset, count);
        _connection.Send(message);
    }

    public override IAsyncResult BeginWrite(byte[] buffer, int offset, int count, AsyncCallback callback, object state)
    {
        EnsureInitialized();
        PeerMessageBase message = CreatePayloadMessage(buffer, offset, count);
        // The task is never started; it only serves as the IAsyncResult that carries state, and
        // EndWrite does nothing with it.
        var task = new Task(obj => { }, state);
        _writeCallbacks[message.MessageId] = () => callback?.Invoke(task);
        _connection.Send(message);
        return task;
    }

    public override void EndWrite(IAsyncResult asyncResult)
    {
    }

    public override int Read(byte[] buffer, int offset, int count)
    {
        return 0;
    }

    public override void Flush()
    {
    }

    public override long Seek(long offset, SeekOrigin origin)
    {
        return 0;
    }

    public override void SetLength(long value)
    {
    }

    protected override void Dispose(bool disposing)
    {
        _connection.StatusChanged -= OnMessageStatusChanged;
    }

    private void EnsureInitialized()
    {
        if (_isInitialized)
            return;

        var message = new InitializeResponsePeerMessage(_channelId, _requestId, Response);
        _connection.Send(message);
        _isInitialized = true;
    }

    /// <summary>
    /// Copies the slice, so that offset 4 with count 3 takes buffer[4] through buffer[6], and later
    /// changes to the caller's buffer do not reach the message.
    /// </summary>
    private PeerMessageBase CreatePayloadMessage(byte[] buffer, int offset, int count)
    {
        var payload = new byte[count];
        Array.Copy(buffer, offset, payload, 0, count);
        return new PayloadPeerMessage(_channelId, _requestId, payload);
    }

    private void OnMessageStatusChanged(object sender, PeerMessageContainer e)
    {
        Guid messageId = e.Message.MessageId;
        Action callback;
        if (_writeCallbacks.TryRemove(messageId, out callback))
            callback();
    }
}

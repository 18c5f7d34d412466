/*
 * Read-only stream that rebuilds a request body from payload messages arriving on a peer
 * connection for one channel id and request id. OnMessageReceived queues matching payloads and
 * signals the event. Read moves queued payloads into a growing pooled buffer and hands out bytes
 * from its front. A close message marks the end, after which Read drains whatever is left and then
 * returns 0.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using Gardalor;
using Gardalor.CloudIntegration.PeerToPeer;

public class PeerRequestWriter : Stream
{
    private readonly ConcurrentQueue<PayloadPeerMessage> _messages = new ConcurrentQueue<PayloadPeerMessage>();
    private readonly ManualResetEvent _messageReceived = new ManualResetEvent(false);
    private readonly IBytesMemoryManager _memoryManager;
    private readonly IPeerConnection _connection;
    private readonly int _channelId;
    private readonly Guid _requestId;
    private IReferencedBytes _buffer;
    private bool _isClosed;

    public PeerRequestWriter(IBytesMemoryManager memoryManager, IPeerConnection connection, int channelId, Guid requestId)
    {
        _memoryManager = memoryManager;
        _connection = connection;
        _channelId = channelId;
        _requestId = requestId;
        _buffer = _memoryManager.CreateReferencedBytes(0);
        _connection.Connected += OnMessageReceived;
    }

    /// <summary>
    /// This value is passed to WaitOne in milliseconds, and the default of 0 makes a read check for
    /// data without blocking.
    /// </summary>
    public override int ReadTimeout { get; set; }

    public override bool CanRead { get; } = true;

    public override bool CanSeek { get; }

    public override bool CanWrite { get; }

    public override long Length { get; }

    public override long Position { get; set; }

    protected override void Dispose(bool disposing)
    {
        _connection.Connected -= OnMessageReceived;
        _buffer.Dispose();
        _messageReceived.Dispose();
    }

    /// <summary>
    /// Returns count bytes when enough are buffered, and otherwise everything buffered: for
    /// example, 7 bytes for a request of 10, or 0 once the stream is closed and drained.
    /// </summary>
    public override int Read(byte[] buffer, int offset, int count)
    {
        if (!TryFillBuffer(count))
        {
            int available = _buffer.Length;
            CopyFromBuffer(buffer, offset, available);
            return available;
        }

        CopyFromBuffer(buffer, offset, count);
        return count;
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

    public override void Write(byte[] buffer, int offset, int count)
    {
    }

    private bool TryFillBuffer(int count)
    {
        if (_buffer.Length >= count)
            return true;

        // Reset before the empty-queue check, so a message or close that arrives after the check
        // still ends the wait.
        _messageReceived.Reset();
        // Waits only when the queue is empty and the stream is not closed, and waits just once, so
        // a message that still leaves the buffer short of count produces a partial read.
        if (_messages.IsEmpty)
        {
            if (_isClosed)
                return false;

            if (!_messageReceived.WaitOne(ReadTimeout))
                return false;
        }

        while (!_messages.IsEmpty)
        {
            PayloadPeerMessage message;
            if (!_messages.TryDequeue(out message))
                return false;

            AppendToBuffer(message.Payload);
        }

        return _buffer.Length >= count;
    }

    private void AppendToBuffer(byte[] payload)
    {
        // Makes a new buffer of the combined length, so 3 bytes held plus a 4-byte payload gives
        // 7, and copies both into it in order.
        int newLength = _buffer.Length + payload.Length;
        IReferencedBytes newBuffer = _memoryManager.CreateReferencedBytes(newLength);
        Buffer.BlockCopy(_buffer.Buffer, _buffer.Offset, newBuffer.Buffer, newBuffer.Offset, _buffer.Length);
        Buffer.BlockCopy(payload, 0, newBuffer.Buffer, newBuffer.Offset + _buffer.Length, payload.Length);
        _buffer.Dispose();
        _buffer = newBuffer;
    }

    private void CopyFromBuffer(byte[] buffer, int offset, int count)
    {
        Buffer.BlockCopy(_buffer.Buffer, _buffer.Offset, buffer, offset, count);
        // The remainder is built from the old buffer's array, starting at its offset plus count,
        // before the old buffer is disposed.
        IReferencedBytes rest = _memoryManager.CreateReferencedBytesFrom(_buffer.Buffer, _buffer.Offset + count, _buffer.Length - count);
        _buffer.Dispose();
        _buffer = rest;
    }

    private void OnMessageReceived(object sender, PeerMessageEventArgs e)
    {
        try
        {
            PeerMessageBase message = e.Message;
            // Messages for other channels or other requests on the same connection are ignored.
            if (message.ChannelId != _channelId || message.RequestId != _requestId)
                return;

            if (message is CloseStreamPeerMessage)
            {
                // Setting the event wakes a Read that is blocked in TryFillBuffer, so it can
                // return whatever is buffered.
                _isClosed = true;
                _messageReceived.Set();
                return;
            }

            var payloadMessage = message as PayloadPeerMessage;
            if (payloadMessage != null)
            {
                _messages.Enqueue(payloadMessage);
                _messageReceived.Set();
            }
        }
        catch (Exception ex)
        {
            // Exceptions are logged here rather than thrown back into the code that raises the
            // connection's event.
            LogHost.LogException(ex, "Error on ProcessMessageReceived in PeerInputStream");
        }
    }
}

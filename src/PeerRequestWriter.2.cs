using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;

using Gardalor;
using Gardalor.CloudIntegration.PeerToPeer;

/// <summary>
/// Read-only stream over one channel and request of a peer connection; received payloads wait in a
/// queue, then move to buffer when read.
/// </summary>
public class PeerRequestWriter : Stream
{
	public PeerRequestWriter(
		[JetBrains.Annotations.NotNull] IBytesMemoryManager bytesMemoryManager,
		[JetBrains.Annotations.NotNull] IPeerConnection messagingDevice,
		int remoteChannelId,
		Guid streamRequestId)
	{
		memoryManager = bytesMemoryManager;
		peerConnection = messagingDevice;
		channelId = remoteChannelId;
		requestId = streamRequestId;
		buffer = memoryManager.CreateReferencedBytes(0);
		// Dispose removes this handler; until then the connection keeps this stream alive and
		// keeps feeding it.
		peerConnection.Connected += OnMessageReceived;
	}

	/// <summary>
	/// Слушает сообщения от peerConnection, записывает приходящие "куски" в очередь payloadQueue
	/// Записав, кидает событие dataAvailableEvent о том, что появились новые "куски"
	/// </summary>
	void OnMessageReceived( object sender, PeerMessageEventArgs eventArgs )
	{
		// Runs on the connection's thread, so errors are logged here rather than thrown back into
		// it.
		try
		{
			var message = eventArgs.Message;
			// The connection is shared; only messages matching both ids belong to this stream.
			if( message.ChannelId != channelId || message.RequestId != requestId )
				return;

			switch( message )
			{
				// The flag is set before signalling so a woken reader sees it. Other message types
				// are ignored.
				case CloseStreamPeerMessage _:
					closeReceived = true;
					dataAvailableEvent.Set();
					break;
				case PayloadPeerMessage payloadMessage:
					payloadQueue.Enqueue( payloadMessage );
					dataAvailableEvent.Set();
					break;
			}
		}
		catch( Exception exc )
		{
			ErrorLogger.LogException( exc, "Error on ProcessMessageReceived in PeerInputStream" );
		}
	}

	readonly IBytesMemoryManager memoryManager;

	readonly IPeerConnection peerConnection;
	readonly int channelId;
	readonly Guid requestId;

	/// <summary>
	/// "Куски" от пришедших сообщений, ожидающие поступления в buffer
	/// </summary>
	readonly ConcurrentQueue<PayloadPeerMessage> payloadQueue = new ConcurrentQueue<PayloadPeerMessage>();
	bool closeReceived;

	/// <summary>
	/// Буфер, из которого будут читать звонившие методы
	/// </summary>
	IReferencedBytes buffer;

	/// <summary>
	/// Событие, сигнализирующее о том, что поступили новые "куски" в коллекцию payloadQueue, ожидающие поступления в buffer
	/// </summary>
	readonly ManualResetEvent dataAvailableEvent = new ManualResetEvent( false );

	private bool isReadable = true;

	private long streamPosition;
	private long streamLength;
	private int readTimeout;
	private bool isSeekable;
	private bool isWritable;

	public override int ReadTimeout
	{
		get => readTimeout;

		set => readTimeout = value;
	}

	public override bool CanRead => isReadable;

	public override bool CanSeek => isSeekable;

	public override bool CanWrite => isWritable;

	public override long Length => streamLength;

	public override long Position
	{
		get => streamPosition;

		set => streamPosition = value;
	}

	protected override void Dispose( bool disposing )
	{
		// Unsubscribe first so no handler calls Set on the event after it is disposed.
		peerConnection.Connected -= OnMessageReceived;
		buffer.Dispose();
		dataAvailableEvent.Dispose();
	}

	/// <summary>
	/// Заполняет буфер по возможности из буфера buffer
	/// вызывается из внешних методов
	/// </summary>
	public override int Read( byte[] buffer, int offset, int count )
	{
		// Returns fewer bytes than count only when data stops: 300 buffered, 1000 asked, then 300
		// is returned; 0 means nothing arrived.
		if( !WaitForData( count ) )
		{
			var bytesRead = this.buffer.Length;
			TakeFromBuffer( buffer, offset, bytesRead );
			return bytesRead;
		}

		TakeFromBuffer( buffer, offset, count );
		return count;
	}

	public override void Flush()
	{
	}

	/// <summary>
	/// CanSeek and CanWrite return false, since those fields are never assigned.
	/// </summary>
	public override long Seek( long offset, SeekOrigin origin )
	{
		return 0;
	}

	public override void SetLength( long value )
	{
	}

	public override void Write( byte[] buffer, int offset, int count )
	{
	}

	/// <summary>
	/// Ожидает пока в буфере buffer поступит необходимое количество данных длиной count
	/// </summary>
	bool WaitForData( int count )
	{
		if( buffer.Length >= count ) return true;

		// Reset before the empty-queue check, so a message or close that arrives after the check
		// still ends the wait.
		dataAvailableEvent.Reset();
		if( payloadQueue.IsEmpty )
		{
			// Closed and the queue is drained, so no more data can come.
			if( closeReceived ) return false;

			// The default ReadTimeout is 0, so this only polls; Timeout.Infinite waits without
			// limit.
			if( !dataAvailableEvent.WaitOne( ReadTimeout ) ) return false;
		}

		// The whole queue is drained; bytes beyond count stay buffered for the next Read.
		while( payloadQueue.TryDequeue( out var message ) )
		{
			AppendToBuffer( message.Payload );
		}

		return buffer.Length >= count;
	}

	/// <summary>
	/// Добавляет присланные байты в конец буфера buffer
	/// </summary>
	void AppendToBuffer( byte[] bytesReceived )
	{
		// Copies into a new block each time: 300 buffered plus 200 received gives 500, with the
		// new bytes at offset 300.
		var neededLength = buffer.Length + bytesReceived.Length;
		var newBuffer = memoryManager.CreateReferencedBytes( neededLength );
		Buffer.BlockCopy( buffer.Buffer, buffer.Offset, newBuffer.Buffer, newBuffer.Offset, buffer.Length );
		Buffer.BlockCopy( bytesReceived, 0, newBuffer.Buffer, newBuffer.Offset + buffer.Length, bytesReceived.Length );
		buffer.Dispose();
		buffer = newBuffer;
	}

	/// <summary>
	/// Заполняет переданный буфер информацией из буфера buffer, уменьшает размер буфера buffer на count байт
	/// </summary>
	void TakeFromBuffer( byte[] outBuffer, int offset, int count )
	{
		// count must not exceed buffer.Length. The remainder references the same array: taking 200
		// of 500 leaves offset +200, length 300.
		Buffer.BlockCopy( buffer.Buffer, buffer.Offset, outBuffer, offset, count );
		var neededLength = buffer.Length - count;
		var newBuffer = memoryManager.CreateReferencedBytesFrom( buffer.Buffer, buffer.Offset + count, neededLength );
		buffer.Dispose();
		buffer = newBuffer;
	}
}

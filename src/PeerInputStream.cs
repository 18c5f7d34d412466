/*
 * Turns payload messages from a peer connection into a readable Stream for one channel and
 * request. The event handler keeps only matching messages, queues payloads and signals an event.
 * Read waits at most ReadTimeout milliseconds, drains the whole queue into one growing buffer and
 * hands out bytes from its front. A close message ends waiting. Writing, seeking and flushing do
 * nothing.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using Gardalor;
using Gardalor.CloudIntegration.PeerToPeer;

// ReSharper disable once InconsistentNaming
public class PeerInputStream : Stream
{
		/// <summary>
		/// Subscribing is the last step, so the handler only runs once every field it touches is
		/// set.
		/// </summary>
		public PeerInputStream(IBytesMemoryManager bytesMemoryManager,
			IPeerConnection peerProcessor, int channelId, System.Guid requestId)
		{
			_payloadQueue = new ConcurrentQueue<PayloadPeerMessage>();
			_dataAvailable = new ManualResetEvent(false);
			_canRead = true;
			_bytesMemoryManager = bytesMemoryManager;
			_peerConnection = peerProcessor;
			_channelId = channelId;
			_requestId = requestId;
			_buffer = _bytesMemoryManager.CreateReferencedBytes(0);
			_peerConnection.Connected += OnMessageReceived;
		}



		public override int ReadTimeout
		{
			get { return _readTimeout; }
			set { _readTimeout = value; }
		}

		public override bool CanRead
		{
			get { return _canRead; }
		}

		public override bool CanSeek
		{
			get { return _canSeek; }
		}

		public override bool CanWrite
		{
			get { return _canWrite; }
		}

		public override long Length
		{
			get { return _length; }
		}

		public override long Position
		{
			get { return _position; }
			set { _position = value; }
		}


		/// <summary>
		/// Unsubscribes first, so the handler stops being called before the event and buffer it
		/// uses are disposed.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			_peerConnection.Connected -= OnMessageReceived;
			_buffer.Dispose();
			_dataAvailable.Dispose();
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
		}

		/// <summary>
		/// Returns count when enough bytes arrive, else whatever is buffered, possibly zero.
		/// Example: 3 buffered, count 10, nothing arrives in time, so 3 bytes are copied and 3
		/// returned.
		/// </summary>
		public override int Read(byte[] buffer, int offset, int count)
		{
			if (!TryFillBuffer(count))
			{
				var alreadyReadCount = _buffer.Length;
				TakeFromBuffer(buffer, offset, alreadyReadCount);
				return alreadyReadCount;
			}
			TakeFromBuffer(buffer, offset, count);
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

		/// <summary>
		/// Waits at most once, then drains every queued payload, even past requestCount. Example: 3
		/// buffered, request 10, queued payloads of 4 and 5 bytes give 12, so it returns true and 2
		/// bytes stay for the next Read.
		/// </summary>
		private bool TryFillBuffer(int requestCount)
		{
			if (_buffer.Length >= requestCount)
			{
				return true;
			}

			// The reset comes before the empty-queue check, so that a signal left by an earlier
			// message cannot end the wait at once, while a message or close that arrives after the
			// check still does.
			_dataAvailable.Reset();

			if (_payloadQueue.IsEmpty)
			{
				if (_isClosed)
				{
					return false;
				}

				// ReadTimeout defaults to 0, so unless it is set the wait does not block.
				if (!_dataAvailable.WaitOne(ReadTimeout))
				{
					return false;
				}
			}

			while (!_payloadQueue.IsEmpty)
			{
				PayloadPeerMessage message;
				if (!_payloadQueue.TryDequeue(out message))
				{
					return false;
				}

				AppendPayload(message.Payload);
			}

			return _buffer.Length >= requestCount;
		}

		/// <summary>
		/// Copies the buffered bytes and the payload into a new block of the summed length; for 3 +
		/// 4 that is 7 bytes, with the payload at offset 3.
		/// </summary>
		private void AppendPayload(byte[] payload)
		{
			var newLength = _buffer.Length + payload.Length;
			var newBytes = _bytesMemoryManager.CreateReferencedBytes(newLength);

			Buffer.BlockCopy(_buffer.Buffer, _buffer.Offset,
				newBytes.Buffer, newBytes.Offset,
				_buffer.Length);
			Buffer.BlockCopy(payload, 0, newBytes.Buffer, newBytes.Offset + _buffer.Length, payload.Length);
			_buffer.Dispose();
			_buffer = newBytes;
		}

		/// <summary>
		/// Copies count bytes from the front, then rebuilds the buffer from the rest of the same
		/// array; 12 bytes with count 10 leaves length 2 starting 10 bytes in.
		/// </summary>
		private void TakeFromBuffer(byte[] buffer, int offset, int count)
		{
			Buffer.BlockCopy(_buffer.Buffer, _buffer.Offset, buffer, offset,
				count);

			var bytes = _bytesMemoryManager.CreateReferencedBytesFrom(
					_buffer.Buffer,
					_buffer.Offset + count,
					_buffer.Length - count);

			_buffer.Dispose();
			_buffer = bytes;
		}
	

		private void OnMessageReceived(object sender, PeerMessageEventArgs arg)
		{
			try
			{
				var msg = arg.Message;
				// Messages for other channels or requests are ignored, so only this stream's
				// traffic is buffered.
				if (msg.ChannelId != _channelId || msg.RequestId != _requestId)
				{
					return;
				}


				var close = msg as CloseStreamPeerMessage;
				if (close != null)
				{	
					_isClosed = true;
					_dataAvailable.Set();
					return;
				}

				var pay = msg as PayloadPeerMessage;
				if (pay != null)
				{
					// Enqueueing before Set means a woken reader finds the payload already queued.
					_payloadQueue.Enqueue(pay);
					_dataAvailable.Set();
				}
			}
			catch (Exception e)
			{
				// Logging here keeps exceptions from propagating back to whatever raised the
				// event.
				LogManager.Error(e, "Error on ProcessMessageReceived in PeerInputStream");
			}
		}

		private readonly ConcurrentQueue<PayloadPeerMessage> _payloadQueue;

		private readonly ManualResetEvent _dataAvailable;

		private readonly IBytesMemoryManager _bytesMemoryManager;

		private readonly IPeerConnection _peerConnection;

		private readonly int _channelId;

		private readonly System.Guid _requestId;

		private readonly bool _canRead;

		private bool _canSeek;

		private bool _canWrite;

		private long _length;

		private long _position;

		private IReferencedBytes _buffer;

		private bool _isClosed;

		private int _readTimeout;
	}

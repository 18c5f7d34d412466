using System;
using System.IO;
using Gardalor;

/// <summary>
/// Writes a processor's reply parts to the response stream in the order given, each part whole
/// before the next. The processors hand over parts already framed (part header, then the encoded
/// bytes), which the client reads back as they are (FramePayloadReader), so nothing is compressed and
/// the ratio stays 1. A write waits until its bytes are in the stream, so no more than one part is
/// ever in flight, fewer than the window of maxSentObjects; timeoutMs bounds each write where the
/// stream can time out (0: the stream's own).
/// </summary>
public class WindowedStreamWriter : IStreamWriter
{
	private readonly Stream _stream;
	private int _lastWriteTicks = Environment.TickCount;

	public WindowedStreamWriter(Stream stream, int maxSentObjects, int timeoutMs)
	{
		if (stream == null)
			throw new ArgumentNullException(nameof(stream));
		_stream = stream;
		if (timeoutMs > 0 && stream.CanTimeout)
			stream.WriteTimeout = timeoutMs;
	}

	public double GetCompressionRatio()
	{
		return 1;
	}

	public double GetTimeSinceLastWrite()
	{
		return unchecked(Environment.TickCount - _lastWriteTicks);
	}

	/// <summary>
	/// False when the stream refuses the bytes (the client has gone); copyBytesBeforeSend needs no
	/// copy, since the bytes are written before the call returns.
	/// </summary>
	public bool Write(byte[] payload, int offset, int count, bool copyBytesBeforeSend = false)
	{
		try
		{
			_stream.Write(payload, offset, count);
			_stream.Flush();
			_lastWriteTicks = Environment.TickCount;
			return true;
		}
		catch (Exception ex) when (ex is IOException || ex is ObjectDisposedException || ex is System.Net.HttpListenerException)
		{
			LogHost.LogDebug("The reply stream refused a part: " + ex.Message);
			return false;
		}
	}

	/// <summary>
	/// The part is the writer's once handed over: its array goes back to its storage once written.
	/// </summary>
	public bool Write(ReusableArray<byte> payload)
	{
		try
		{
			return Write(payload.Data, payload.Offset, payload.Length);
		}
		finally
		{
			payload.DelConsumers(1);
		}
	}

	/// <summary>
	/// The stream is the caller's (the response's), so it stays open.
	/// </summary>
	public void Dispose()
	{
	}
}

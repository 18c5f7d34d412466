using System;

/// <summary>
/// Writes payloads with compression; GetCompressionRatio reports the ratio reached.
/// </summary>
public interface IStreamWriter : IDisposable
{
	double GetCompressionRatio();
	/// <summary>
	/// copyBytesBeforeSend is for callers that will reuse the buffer after Write returns.
	/// </summary>
	bool Write(byte[] payload, int offset, int count, bool copyBytesBeforeSend = false);
	bool Write(Gardalor.ReusableArray<byte> payload);
}

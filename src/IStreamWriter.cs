/*
 * Disposable writer of byte payloads that reports success for each write and a compression ratio.
 */
using System;

public partial interface IStreamWriter : IDisposable
{
	double GetCompressionRatio();
	bool Write(Gardalor.ReusableArray<byte> payload);
}

/*
 * Disposable writer contract that writes a byte range, optionally copying the bytes first, and
 * reports the time since the last write.
 */
using System;

public partial interface IStreamWriter : IDisposable
{
	double GetTimeSinceLastWrite();
	bool Write(byte[] payload, int offset, int count, bool copyBytesBeforeSend = false);
}

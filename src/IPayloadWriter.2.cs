/*
 * Disposable byte writer reporting elapsed seconds; copyBytesBeforeSend defaults to false.
 */
using System;

public interface IPayloadWriter : IDisposable
{
    double GetElapsedSeconds();
    bool Write(byte[] payload, int offset, int count, bool copyBytesBeforeSend = false);
}

/*
 * Writes byte ranges either synchronously or by BeginWrite paired with EndWrite.
 */
using System;

public interface IAsyncByteStream
{
    void Write(byte[] buffer, int offset, int count);

    IAsyncResult BeginWrite(byte[] buffer, int offset, int count, AsyncCallback callback, object state);

    void EndWrite(IAsyncResult asyncResult);
}

/*
 * Byte sink with a blocking Write and the Begin/End asynchronous pattern. EndWrite takes the
 * IAsyncResult that BeginWrite returned.
 */
using System;

public interface IAsyncByteStream
{
    void EndWrite(IAsyncResult asyncResult);
    void Write(byte[] buffer, int offset, int count);

    IAsyncResult BeginWrite(byte[] buffer, int offset, int count, AsyncCallback callback,
        object state);
}

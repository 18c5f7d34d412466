/*
 * Byte-buffer writer with a synchronous Write and a BeginWrite/EndWrite asynchronous pair.
 */
using System;

public interface IAsyncStreamWriter
{
    void Write(byte[] buffer, int offset, int count);
    IAsyncResult BeginWrite(byte[] buffer, int offset, int count, AsyncCallback callback, object state);
    void EndWrite(IAsyncResult asyncResult);
}

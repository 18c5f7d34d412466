/*
 * Exposes a Stream through IAsyncByteStream, forwarding synchronous and asynchronous writes
 * unchanged to it. This class never closes or disposes the wrapped stream.
 */
using CommonTools;
using Localization;
using log4net;
using System;
using System.IO;

internal class StreamOutputAdapter : IAsyncByteStream
{
    private readonly Stream _stream;

    public StreamOutputAdapter(Stream stream)
    {
        this._stream = stream;
    }

    public void Write(byte[] buffer, int offset, int count)
    {
        this._stream.Write(buffer, offset, count);
    }

    public IAsyncResult BeginWrite(byte[] buffer, int offset, int count, AsyncCallback callback, object state)
    {
        // Each BeginWrite result must be passed to EndWrite on this adapter to complete the write
        // and surface its errors.
        return this._stream.BeginWrite(buffer, offset, count, callback, state);
    }

    public void EndWrite(IAsyncResult asyncResult)
    {
        this._stream.EndWrite(asyncResult);
    }
}

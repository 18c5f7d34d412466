/*
 * Forwards synchronous writes and Begin/End asynchronous writes unchanged to a wrapped Stream.
 * EndWrite must receive the IAsyncResult returned by the matching BeginWrite.
 */
using System.IO;

internal class StreamWriterAdapter : IAsyncStreamWriter
{
    private readonly Stream _stream;

    public StreamWriterAdapter(Stream stream)
    {
        _stream = stream;
    }

    public void Write(byte[] buffer, int offset, int count)
    {
        _stream.Write(buffer, offset, count);
    }

    public System.IAsyncResult BeginWrite(byte[] buffer, int offset, int count, System.AsyncCallback callback, object state)
    {
        return _stream.BeginWrite(buffer, offset, count, callback, state);
    }

    public void EndWrite(System.IAsyncResult asyncResult)
    {
        _stream.EndWrite(asyncResult);
    }
}

/*
 * Reports outcomes inside the normal response body: an error becomes a serialized
 * ServerResponseError and recovery becomes ServerResponseOk. Both go through one MessageWriter
 * bound to the response output stream.
 */
using System.Net;

internal class HttpResultHandler : IErrorHandler
{
    private readonly HttpListenerContext _context;
    private readonly MessageWriter _writer;

    public HttpResultHandler(HttpListenerContext context, FrameSerializer serializer, BufferTransform transform)
    {
        _context = context;
        _writer = new MessageWriter(context.Response.OutputStream, serializer, transform);
    }

    public void HandleError(System.Exception error)
    {
        _writer.WriteMessage(new Gardalor.ClientServer.ServerResponseError(error));
    }

    public void Recover()
    {
        _writer.WriteMessage(new Gardalor.ClientServer.ServerResponseOk());
    }
}

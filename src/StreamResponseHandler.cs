/*
 * Answers a streamed request with a final status object: completion writes ServerResponseOk, and
 * an error writes ServerResponseError built from the exception. Both go through a PayloadWriter
 * over the response output stream, using the given codec and transformer.
 */
using System;
using System.Net;

using Gardalor.ClientServer;

internal class StreamResponseHandler : IErrorObserver
{
    private readonly HttpListenerContext _context;
    private readonly PayloadWriter _queryResultDataSendHelper;

    public StreamResponseHandler(HttpListenerContext context, FrameSplitter payloadCodec, ByteArrayTransformer byteArrayTransformer)
    {
        _context = context;
        _queryResultDataSendHelper = new PayloadWriter(context.Response.OutputStream, payloadCodec, byteArrayTransformer);
    }

    public void OnError(Exception exception)
    {
        _queryResultDataSendHelper.Write(new ServerResponseError(exception));
    }

    public void OnCompleted()
    {
        _queryResultDataSendHelper.Write(new ServerResponseOk());
    }
}

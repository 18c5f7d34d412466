/*
 * Bundles what a streamed response needs: request info, stream, serializer, buffer transform, stop
 * check and an optional request descriptor. RemoteAddress reads Info.RemoteIp, so Info must not be
 * null.
 */
using System.IO;

using Gardalor.Config;

public class StreamRequestContext : IUserContext
{
    public RequestInfo Info { get; }
    /// <summary>
    /// HttpRequestHandler passes the response output stream here.
    /// </summary>
    public Stream InputStream { get; }
    public FrameSerializer TypeResolver { get; }
    public BufferTransform Binder { get; }
    public ReadinessCheck Stopping { get; }
    public IConnectionDescriptor Request { get; }

    public string RemoteAddress => Info.RemoteIp;

    public User User { get; set; }

    public StreamRequestContext(RequestInfo info, Stream inputStream, FrameSerializer typeResolver, BufferTransform binder, ReadinessCheck stopping, IConnectionDescriptor request = null)
    {
        Info = info;
        InputStream = inputStream;
        TypeResolver = typeResolver;
        Binder = binder;
        Stopping = stopping;
        Request = request;
    }
}

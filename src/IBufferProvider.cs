/*
 * Creates a WCF BufferManager with the given pool and per-buffer size limits.
 */
using System.ServiceModel.Channels;

public interface IBufferProvider
{
    BufferManager CreateBufferManager(long maxBufferPoolSize, int maxBufferSize);
}

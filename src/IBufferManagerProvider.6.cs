/*
 * Supplies a WCF BufferManager for a given pool size and maximum buffer size.
 */
using System.ServiceModel.Channels;

public interface IBufferManagerProvider
{
    BufferManager GetBufferManager(long maxBufferPoolSize, int maxBufferSize);
}

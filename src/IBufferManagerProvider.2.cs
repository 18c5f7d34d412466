/*
 * Supplies a WCF BufferManager sized by a maximum pool size and a maximum buffer size.
 */
using System.ServiceModel.Channels;

public interface IBufferManagerProvider
{
    BufferManager GetBufferManager(long maxBufferPoolSize, int maxBufferSize);
}

/*
 * Creates WCF BufferManager pools sized by a total pool limit and a per-buffer maximum.
 */
using System.ServiceModel.Channels;

public interface IBufferManagerProvider
{
    BufferManager CreateBufferManager(long maxBufferPoolSize, int maxBufferSize);
}

/*
 * Supplies a WCF BufferManager sized by total pool size and per-buffer maximum.
 */
using System.ServiceModel.Channels;

public interface IBufferManagerProvider
{
    BufferManager AllocateBuffer(long maxBufferPoolSize, int maxBufferSize);
}

/*
 * Creates a WCF BufferManager bounded by a total pool size and a maximum size per buffer.
 */
using System.ServiceModel.Channels;
using System.ServiceModel;

public interface IBufferManagerProvider : Gardalor.IService
{
    BufferManager CreateBufferManager(long maxBufferPoolSize, int maxBufferSize);
}

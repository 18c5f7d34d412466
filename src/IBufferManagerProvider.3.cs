/*
 * Factory contract producing a WCF BufferManager limited by pool size and largest buffer size.
 */
using System.ServiceModel.Channels;

public interface IBufferManagerProvider
{
	BufferManager CreateBufferManager(long maxBufferPoolSize, int maxBufferSize);
}

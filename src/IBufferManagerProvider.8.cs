/*
 * Contract creating a WCF BufferManager from a maximum pool size and a maximum single buffer size.
 */
using System.ServiceModel.Channels;

public interface IBufferManagerProvider
{
	BufferManager CreateBufferManager(long maxBufferPoolSize, int maxBufferSize);
}

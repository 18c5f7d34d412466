using System.ServiceModel.Channels;

/// <summary>
/// Hands out the pooled buffer managers that the frame storages take their buffers from
/// (IBufferManagerProvider, resolved through the application's services).
/// </summary>
public class BufferManagerProvider : IBufferManagerProvider
{
	public BufferManager CreateBufferManager(long maxBufferPoolSize, int maxBufferSize)
	{
		return BufferManager.CreateBufferManager(maxBufferPoolSize, maxBufferSize);
	}
}

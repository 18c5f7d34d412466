/*
 * Hands out byte arrays from a BufferManager created with, by default, a 16777216-byte pool and a
 * 524288-byte maximum buffer. Each array has the 32 bytes past the requested size zeroed, while
 * other bytes may hold earlier contents.
 */
using Gardalor;
using System;
using System.ServiceModel.Channels;

public class PooledBufferStorage : IReusableStorage<byte>, IDisposable
{
	private const int PaddingSize = 32;
	private readonly BufferManager _bufferManager;

	public PooledBufferStorage(long maxBufferPoolSize = 16777216L, int maxBufferSize = 524288)
	{
		IBufferManagerProvider provider = ApplicationHost.CoreServices.GetBufferManagerProvider();
		_bufferManager = provider.CreateBufferManager(maxBufferPoolSize, maxBufferSize);
	}

	public byte[] AcquireData(int size)
	{
		byte[] array = _bufferManager.TakeBuffer(size + PaddingSize);
		Array.Clear(array, size, PaddingSize);
		return array;
	}

	public void ReleaseData(byte[] array)
	{
		_bufferManager.ReturnBuffer(array);
	}

	public void Dispose()
	{
		_bufferManager.Clear();
	}
}

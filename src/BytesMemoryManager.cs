/*
 * Hands out referenced byte buffers backed by one PooledBufferStorage, which by default allows a
 * 16 MiB pool and 512 KiB buffers. Disposing the manager disposes the pool.
 */
using System;

using Gardalor;

public class BytesMemoryManager : IDisposable, IBytesMemoryManager
{
	private readonly PooledBufferStorage _reusableBytesDataPool;

	/// <summary>
	/// Protected, so outside code builds instances through Create or through a subclass.
	/// </summary>
	protected BytesMemoryManager(long maxBufferPoolSize, int maxBufferSize)
	{
		_reusableBytesDataPool = new PooledBufferStorage(maxBufferPoolSize, maxBufferSize);
	}

	public static IBytesMemoryManager Create(long maxBufferPoolSize = 16777216L, int maxBufferSize = 524288)
	{
		return new BytesMemoryManager(maxBufferPoolSize, maxBufferSize);
	}

	public IReferencedBytes CreateReferencedBytes(int size)
	{
		var reusableArraySegment = new ReusableArray<byte>(_reusableBytesDataPool, size);
		return new ReusableReferencedBytes(reusableArraySegment);
	}

	public IReferencedBytes CreateReferencedBytesFrom(byte[] bytes)
	{
		return CreateReferencedBytesFrom(bytes, 0, bytes.Length);
	}

	public IReferencedBytes CreateReferencedBytesFrom(byte[] bytes, int offset, int count)
	{
		var reusableData = new ReusableArray<byte>(_reusableBytesDataPool, count);
		// Copies count bytes from offset in the source into the pooled buffer at that buffer's own
		// Offset, which need not be zero.
		Buffer.BlockCopy(bytes, offset, reusableData.Data, reusableData.Offset, count);

		return new ReusableReferencedBytes(reusableData);
	}

	public void Dispose()
	{
		_reusableBytesDataPool.Dispose();
	}
}

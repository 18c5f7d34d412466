/*
 * Builds byte payloads whose storage comes from one pooled storage instance, copying the caller's
 * bytes in when needed, and adds helpers that copy reusable byte arrays out to plain arrays or
 * into resized ones. The manager owns its pool, and Dispose clears it.
 */
using System;
using Gardalor;
using System.ServiceModel.Channels;

public class BytesMemoryManager : IDisposable, IBytesMemoryManager
{
	private readonly BufferPoolStorage _memoryManager;

	/// <summary>
	/// The constructor is protected, so callers go through Create. The defaults there are a 16 MiB
	/// pool (16777216) and a 512 KiB largest buffer (524288).
	/// </summary>
	protected BytesMemoryManager(long maxBufferPoolSize, int maxBufferSize)
	{
		_memoryManager = new BufferPoolStorage(maxBufferPoolSize, maxBufferSize);
	}

	/// <summary>
	///  Создает класс управления памятью для аллоцации массива байт.
	/// </summary>
	public static IBytesMemoryManager Create(long maxBufferPoolSize = 16777216L,
		int maxBufferSize = 524288)
	{
		return new BytesMemoryManager(maxBufferPoolSize, maxBufferSize);
	}

	public IReferencedBytes CreateReferencedBytes(int size)
	{
		return new BinaryPayload(new ReusableArray<byte>(_memoryManager, size));
	}

	public IReferencedBytes CreateReferencedBytesFrom(byte[] bytes)
	{
		return CreateReferencedBytesFrom(bytes, 0, bytes.Length);
	}

	public IReferencedBytes CreateReferencedBytesFrom(byte[] bytes, int offset, int count)
	{
		var arr = new ReusableArray<byte>(_memoryManager, count);
		// The pooled array may start at a nonzero Offset, so the copy targets arr.Offset rather
		// than 0. Exactly count bytes are copied from offset in the source.
		System.Buffer.BlockCopy(bytes, offset, arr.Data, arr.Offset, count);

		return new BinaryPayload(arr);
	}

	public void Dispose()
	{
		_memoryManager.Dispose();
	}
}

public static class ReusableArrayExtensions
{
	public static ReusableArray<byte> ToReusableArray(this byte[] data)
	{
		return new ReusableArray<byte>(data);
	}

	public static byte[] ToByteArray(this ReusableArray<byte> array)
	{
		var bytesArr = new byte[array.Length];
		// Copies only Length bytes starting at Offset, so any spare pool bytes are left behind.
		System.Buffer.BlockCopy(array.Data, array.Offset, bytesArr, 0, bytesArr.Length);

		return bytesArr;
	}

	public static ReusableArray<byte> Resize(this ReusableArray<byte> array, int size)
	{
		// The result is a new heap array that does not come from the pool.
		var newArr = new byte[size];
		// Copies the smaller of the two lengths. For example, Length 10 resized to 4 copies 4
		// bytes. Resized to 16, it copies 10 bytes, and the last 6 stay zero because the new array
		// starts zeroed.
		var minSize = size;
		if (minSize > array.Length)
		{
			minSize = array.Length;
		}

		System.Buffer.BlockCopy(array.Data, array.Offset, newArr, 0, minSize);
		
		return new ReusableArray<byte>(newArr, 0, size);
	}
}

/*
 * Hands out byte arrays from a pooled buffer manager and takes them back, so that arrays can be
 * reused instead of newly allocated. The pool is created once, from a provider in the current
 * settings registry, and shared by every acquire and release until Dispose clears it.
 */
using System;

using Gardalor;

/// <summary>
///  Создает экземпляр класса выделения памяти для класса ReusableArray.
/// </summary>
public class BufferPoolStorage : IReusableStorage<byte>, IDisposable
{
	private const int ArrayPostLength = 32;

	private readonly System.ServiceModel.Channels.BufferManager _defaultBufferManager;

	public BufferPoolStorage(long maxBufferPoolSize = 16777216L
		, int maxBufferSize = 524288)
	{
		IBufferManagerProvider bufferManagerProvider = AnalystSettingsRegistry.Current.GetBufferManagerProvider();
		_defaultBufferManager = bufferManagerProvider.CreateBufferManager(maxBufferPoolSize, maxBufferSize);
	}

	public byte[] AcquireData(int size)
	{
		// The array is requested 32 bytes longer than asked, and the pool may return a longer one
		// still. Only those 32 bytes after size are zeroed. The first size bytes are left as the
		// pool hands them over.
		var result = _defaultBufferManager.TakeBuffer(size + ArrayPostLength);
		Array.Clear(result, size, ArrayPostLength); // защитимся от непредсказуемости

		return result;
	}

	public void ReleaseData(byte[] array)
	{
		_defaultBufferManager.ReturnBuffer(array);
	}

	#region IDisposable Members

	public void Dispose()
	{
		_defaultBufferManager.Clear();
	}

	#endregion
}

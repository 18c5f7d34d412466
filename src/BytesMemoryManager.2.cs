/*
 * Creates reference-counted byte containers whose arrays come from one BufferManagerStorage pool.
 * The pool is created per manager and emptied by Dispose.
 */
using System;
using Gardalor;

public class BytesMemoryManager : IDisposable, IBytesMemoryManager
{
    private readonly BufferManagerStorage _storage;

    /// <summary>
    /// The constructor is protected, so callers obtain instances through CreateManager.
    /// </summary>
    protected BytesMemoryManager(long maxBufferPoolSize, int maxBufferSize)
    {
        _storage = new BufferManagerStorage(maxBufferPoolSize, maxBufferSize);
    }

    public static IBytesMemoryManager CreateManager(long maxBufferPoolSize = 16777216L, int maxBufferSize = 524288)
    {
        return new BytesMemoryManager(maxBufferPoolSize, maxBufferSize);
    }

    public IReferencedBytes CreateReferencedBytes(int size)
    {
        return new ReusableReferencedBytes(new ReusableArray<byte>(_storage, size));
    }

    public IReferencedBytes CreateReferencedBytesFrom(byte[] bytes)
    {
        return CreateReferencedBytesFrom(bytes, 0, bytes.Length);
    }

    public IReferencedBytes CreateReferencedBytesFrom(byte[] bytes, int offset, int count)
    {
        ReusableArray<byte> array = new ReusableArray<byte>(_storage, count);
        // The copy writes at array.Offset, not at zero, because a ReusableArray may start partway
        // into its backing Data.
        Buffer.BlockCopy(bytes, offset, array.Data, array.Offset, count);
        return new ReusableReferencedBytes(array);
    }

    public void Dispose()
    {
        // Calling Dispose empties the pool that every array handed out by this manager draws from.
        _storage.Dispose();
    }
}

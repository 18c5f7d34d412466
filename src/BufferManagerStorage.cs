/*
 * Wraps a pooled BufferManager from the application's buffer provider and lends byte arrays from
 * it. Each array is taken with 32 extra bytes, and those bytes are zeroed.
 */
using System;
using System.ServiceModel.Channels;
using Gardalor;

public class BufferManagerStorage : IReusableStorage<byte>, IDisposable
{
    private const int Padding = 32;

    private readonly BufferManager _bufferManager;

    public BufferManagerStorage(long maxBufferPoolSize = 16777216L, int maxBufferSize = 524288)
    {
        IBufferProvider provider = AppLauncher.Services.GetBufferProvider();
        _bufferManager = provider.CreateBufferManager(maxBufferPoolSize, maxBufferSize);
    }

    public byte[] AcquireData(int size)
    {
        byte[] data = _bufferManager.TakeBuffer(size + Padding);
        // Example: size 100 takes a buffer of at least 132 bytes, and bytes 100 to 131 are
        // cleared. Bytes below size may hold data from earlier use.
        Array.Clear(data, size, Padding);
        return data;
    }

    public void ReleaseData(byte[] array)
    {
        _bufferManager.ReturnBuffer(array);
    }

    public void Dispose()
    {
        // Clear empties the whole pool.
        _bufferManager.Clear();
    }
}

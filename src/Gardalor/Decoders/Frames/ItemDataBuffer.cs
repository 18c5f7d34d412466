/*
 * Holds one buffer slot of a shared DataBuffers<T>. Acquire takes a buffer and remembers its id,
 * Update hands a buffer back under that id, and Dispose releases the id once. After disposal,
 * Acquire returns default(T) and Update does nothing.
 */
using System;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.Decoders.Frames
{
    public class ItemDataBuffer<T> : IDisposable
    {
        private readonly DataBuffers<T> _buffers;
        private volatile bool _disposed;
        private Guid _buffId;
        public ItemDataBuffer(DataBuffers<T> buffers)
        {
            if (buffers == null)
                throw new ArgumentNullException("buffers");
            _buffers = buffers;
        }
        public T Acquire()
        {
            if (_disposed)
                return default(T);
            return _buffers.AcquireBuffer(out _buffId);
        }
        public void Update(T buffer)
        {
            if (_disposed)
                return;
            _buffers.UpdateBuffer(_buffId, buffer);
        }
        public void Dispose()
        {
            if (_disposed)
                return;
            _disposed = true;
            _buffers.ReleaseBuffer(_buffId);
        }
    }
}

using System;

namespace Gardalor
{
    /// <summary>
    /// Hands out referenced byte blocks from a pool; Dispose clears the pool.
    /// </summary>
    public interface IBytesMemoryManager : IDisposable
    {
        IReferencedBytes CreateReferencedBytes(int size);

        /// <summary>
        /// Copies count bytes of bytes, from offset, into a block of the pool.
        /// </summary>
        IReferencedBytes CreateReferencedBytesFrom(byte[] bytes, int offset, int count);
    }
}

using System;

namespace Gardalor
{
    /// <summary>
    /// Bytes at a fixed address for native code; the address stays valid until Dispose.
    /// </summary>
    public interface IUnsafeBytes : IDisposable
    {
        IntPtr Pointer { get; }
    }
}

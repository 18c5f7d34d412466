/*
 * Pins the managed array behind an IReferencedBytes so native code can use a fixed pointer into
 * it. The instance takes its own reference copy, so the pinned data stays referenced while the pin
 * is held. Dispose frees the GC handle and releases that copy. Copies and sub-views each make a
 * new pin on a new reference copy and do not share the handle.
 */
using System;
using System.Runtime.InteropServices;
using Gardalor;

/// <summary>
///     Класс для представления закреплённой области памяти с фиксированным адресом
/// </summary>
public class PinnedReferencedBytes : IDisposable, IReferencedData, IUnsafeBytes
{
    #region Constructors
    public PinnedReferencedBytes(IReferencedBytes referencedBytes) : this(referencedBytes, 0)
    {
    }

    /// <summary>
    /// additionalOffset is added after the wrapper's own Offset. For example, wrapper Offset 16 and
    /// additionalOffset 8 give Pointer = array start + 24.
    /// </summary>
    PinnedReferencedBytes(IReferencedBytes referencedBytes, int additionalOffset)
    {
        if (null == referencedBytes) throw new ArgumentNullException(nameof(referencedBytes));

        // Создаём копию ссылочной обёртки для того, чтобы не тронуть её предыдущие ссылки пользоватлей.
        _referencedBytes = referencedBytes.CreateReferencedBytesCopy();

        var pinnedHandle = GCHandle.Alloc(_referencedBytes.Buffer, GCHandleType.Pinned);
        var address = pinnedHandle.AddrOfPinnedObject();
        Pointer = address + _referencedBytes.Offset + additionalOffset;
        _pinnedHandle = pinnedHandle;
        _additionalOffset = additionalOffset;
    }
#endregion
    #region Instance Fields

    readonly IReferencedBytes _referencedBytes;
    readonly GCHandle _pinnedHandle;
    readonly int _additionalOffset;
    #endregion
    #region IDisposable implementation

    public void Dispose()
    {
        // The handle is freed first, so Pointer must not be used after Dispose.
        _pinnedHandle.Free();
        _referencedBytes.Dispose();
    }
    #endregion
    #region IReferencedData implementation

    public IReferencedData CreateReferencedCopy()
    {
        return new PinnedReferencedBytes(_referencedBytes, _additionalOffset);
    }
    #endregion
    #region IUnsafeBytes implementation

    public IntPtr Pointer { get; }

    /// <summary>
    /// Length shrinks by the extra offset. For example, a 100-byte wrapper viewed through
    /// CreateSubBytes(10) reports Length 90 and a Pointer 10 bytes further on.
    /// </summary>
    public int Length => _referencedBytes.Length - _additionalOffset;

    public IUnsafeBytes CreateSubBytes(int offset)
    {
        return new PinnedReferencedBytes(_referencedBytes, _additionalOffset + offset);
    }
    #endregion
}

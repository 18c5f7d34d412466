/*
 * Implements IReferencedBytes over three kinds of storage: a locked decoded video frame, a window
 * into another IReferencedBytes, and a consumer-counted ReusableArray. Each wrapper holds its own
 * reference and releases it in Dispose. Copying takes a new reference instead of duplicating
 * bytes, so several wrappers can read and write one buffer. SubReferencedBytes composes with the
 * others by adding its start to the parent's offset and indices. The extension methods wrap plain
 * arrays and copy or compare contents through the interface.
 */
using System;
using System.Linq;
using Gardalor;
using Gardalor.PlatformInvoke.FFmpeg;

#region Public Classes
public class ReferencedBytesBasedOnDecoded : IDisposable, IReferencedData, IReferencedBytes
{
    #region Public Methods
    public static ReferencedBytesBasedOnDecoded CreateFromDecodedStream(DecodedVideoFrame decodedStream)
    {
        return new ReferencedBytesBasedOnDecoded(decodedStream);
    }
    #endregion
    #region Constructors

    ReferencedBytesBasedOnDecoded(DecodedVideoFrame decodedVideoFrame)
    {
        if (null == decodedVideoFrame) throw new ArgumentNullException(nameof(decodedVideoFrame));

        // Each wrapper holds the result of its own Lock call and disposes it. A copy made by
        // CreateReferencedBytesCopy locks this already-locked frame again and holds that result
        // separately.
        _lockedVideoFrame = decodedVideoFrame.Lock();
    }
    #endregion

    #region IDisposable implementation
    public void Dispose()
    {
        _lockedVideoFrame.Dispose();
        _disposed = true;
    }
    #endregion

    #region Instance Fields

    readonly DecodedVideoFrame _lockedVideoFrame;
    volatile bool _disposed;
    #endregion

    #region IReferencedBytes implementation
    public int Offset
    {
        // The frame data starts at index 0 of Buffer, so Offset is 0 and Length covers the whole
        // array.
        get { ThrowsObjectDisposed(); return 0; }
    }

    public int Length
    {
        get
        {
            ThrowsObjectDisposed();
            return _lockedVideoFrame.Data.Length;
        }
    }

    public byte[] Buffer
    {
        get
        {
            ThrowsObjectDisposed();
            return _lockedVideoFrame.Data;
        }
    }

    public byte this[int relativeIndex]
    {
        get
        {
            ThrowsObjectDisposed();
            // relativeIndex goes straight into the data array with no offset. An index out of
            // range throws IndexOutOfRangeException from the array itself.
            return _lockedVideoFrame.Data[relativeIndex];
        }
        set
        {
            ThrowsObjectDisposed();
            _lockedVideoFrame.Data[relativeIndex] = value;
        }
    }

    public IReferencedData CreateReferencedCopy()
    {
        return CreateReferencedBytesCopy();
    }

    public IReferencedBytes CreateReferencedBytesCopy()
    {
        ThrowsObjectDisposed();
        return new ReferencedBytesBasedOnDecoded(_lockedVideoFrame);
    }

    public IReferencedBytes CreateSubReferencedBytes(int startIndex, int length)
    {
        ThrowsObjectDisposed();
        // The requested range is checked by the SubReferencedBytes constructor against this
        // wrapper's Length.
        return SubReferencedBytes.Create(this, startIndex, length);
    }
    #endregion

    #region Private Methods
    void ThrowsObjectDisposed()
    {
        if (_disposed) throw new ObjectDisposedException("ReferencedBytesBasedOnDecoded");
    }
    #endregion
}

public class SubReferencedBytes : IDisposable, IReferencedData, IReferencedBytes
{
    #region Public Methods
    public static IReferencedBytes Create(IReferencedBytes referencedBytes, int startIndex, int length)
    {
        return new SubReferencedBytes(referencedBytes, startIndex, length);
    }

    /// <summary>
    /// A relative index i maps to parent index _startOffset + i. For example, in a view starting at
    /// 10, this[3] reads parent[13].
    /// </summary>
    public byte this[int relativeIndex]
    {
        get { return _referencedBytes[_startOffset + relativeIndex]; }
        set { _referencedBytes[_startOffset + relativeIndex] = value; }
    }
    #endregion
    #region Constructors

    SubReferencedBytes(IReferencedBytes referencedBytes, int startIndex, int length)
    {
        if (null == referencedBytes)
            throw new ArgumentNullException(nameof(referencedBytes));

        // startIndex may equal the parent's Length, which gives an empty view at the end. With a
        // parent of Length 100, (100, 0) is accepted and (90, 11) is rejected because 90 + 11 =
        // 101 > 100.
        if ((startIndex < 0) || (startIndex > referencedBytes.Length))
            throw new ArgumentOutOfRangeException(nameof(startIndex));

        if((length < 0) || ((startIndex + length) > referencedBytes.Length))
            throw new ArgumentOutOfRangeException(nameof(length));

        _startOffset = startIndex;
        _length = length;
        // The view takes its own reference copy of the parent and releases it in Dispose. The
        // caller still owns, and must still dispose, the reference it passed in.
        _referencedBytes = (IReferencedBytes)referencedBytes.CreateReferencedCopy();
    }
    #endregion
    #region IDisposable implementation

    public void Dispose()
    {
        _referencedBytes.Dispose();
    }
    #endregion
    #region IReferencedData implementation

    public IReferencedData CreateReferencedCopy()
    {
        // Create takes a fresh reference to the parent, so this view and its copy are disposed
        // independently.
        return Create(_referencedBytes, _startOffset, _length);
    }
    #endregion
    #region Private Fields

    readonly int _startOffset;
    readonly int _length;
    readonly IReferencedBytes _referencedBytes;
    #endregion
    #region IReferencedBytes implementation
    public int Offset
    {
        // Offsets stack. For example, a parent with Offset 4 and a view starting at 10 gives
        // Offset 14 in the shared Buffer.
        get { return _referencedBytes.Offset + _startOffset; }
    }

    public int Length
    {
        get { return _length; }
    }

    public byte[] Buffer
    {
        get { return _referencedBytes.Buffer; }
    }

    public IReferencedBytes CreateReferencedBytesCopy()
    {
        return Create(_referencedBytes, _startOffset, _length);
    }

    public IReferencedBytes CreateSubReferencedBytes(int startIndex, int length)
    {
        // This view becomes the parent, so indices nest. For example, a view at 10 with a sub-view
        // at 5 reads the original at index 15.
        return Create(this, startIndex, length);
    }
    #endregion
}

/// <summary>
/// A null _bytesReusable marks this wrapper as disposed; most members check for it first.
/// </summary>
public class ReusableReferencedBytes : IDisposable, IReferencedData, IReferencedBytes
{
    public int Offset
    {
        get
        {
            if (null == _bytesReusable) throw new ObjectDisposedException("_bytesReusable == null");
            return _bytesReusable.Offset;
        }
    }
    public int Length
    {
        get
        {
            if (null == _bytesReusable) throw new ObjectDisposedException("_bytesReusable == null");
            return _bytesReusable.Length;
        }
    }
    public byte[] Data
    {
        get
        {
            if (null == _bytesReusable) throw new ObjectDisposedException("_bytesReusable == null");
            return _bytesReusable.Data;
        }
    }

    byte[] IReferencedBytes.Buffer
    {
        get { return Data; }
    }

    public byte this[int relativeIndex]
    {
        get
        {
            if (null == _bytesReusable) throw new ObjectDisposedException("_bytesReusable == null");
            // Offset is added here because the reusable array's data need not start at index 0 of
            // Data.
            return Data[Offset + relativeIndex];
        }
        set
        {
            if (null == _bytesReusable) throw new ObjectDisposedException("_bytesReusable == null");
            Data[Offset + relativeIndex] = value;
        }
    }

    #region Constructors
    /// <summary>
    /// The constructor adds no consumer. The single consumer removed in Dispose must therefore
    /// already be counted, as CreateReferencedCopy does before it constructs a wrapper.
    /// </summary>
    public ReusableReferencedBytes(ReusableArray<byte> bytesReusable)
    {
        if (null == bytesReusable)
            throw new ArgumentNullException(nameof(bytesReusable));

        _bytesReusable = bytesReusable;
    }
    #endregion

    #region IReferencedBytes implementation

    public IReferencedBytes CreateReferencedBytesCopy()
    {
        // The as cast always succeeds because CreateReferencedCopy returns a
        // ReusableReferencedBytes.
        return CreateReferencedCopy() as IReferencedBytes;
    }

    public IReferencedBytes CreateSubReferencedBytes(int startIndex, int length)
    {
        return SubReferencedBytes.Create(this, startIndex, length);
    }
    #endregion

    #region IDisposable implementation

    public void Dispose()
    {
        // A repeated Dispose does nothing, since the field is cleared after this wrapper's one
        // consumer is removed.
        if (null == _bytesReusable)
            return;

        _bytesReusable.DelConsumers(1);
        _bytesReusable = null;
    }
    #endregion

    #region Public Methods

    public byte[] ToArray()
    {
        return ReusableBytesHelper.ToArray(_bytesReusable);
    }

    /// <summary>
    /// These methods change the shared consumer count directly without creating wrappers, so each
    /// AddConsumers needs a matching DelConsumers.
    /// </summary>
    public void AddConsumers(int count)
    {
        _bytesReusable.AddConsumers(count);
    }

    public void DelConsumers(int count)
    {
        // After Dispose the null check makes this do nothing.
        _bytesReusable?.DelConsumers(count);
    }

    public IReferencedData CreateReferencedCopy()
    {
        if (null == _bytesReusable) throw new ObjectDisposedException("_bytesReusable == null");
        _bytesReusable.AddConsumers(1);
        return new ReusableReferencedBytes(_bytesReusable);
    }

    /// <summary>
    /// Returns the shared array without adding a consumer.
    /// </summary>
    public ReusableArray<byte> GetReusableArray()
    {
        if (null == _bytesReusable) throw new ObjectDisposedException("_bytesReusable == null");
        return _bytesReusable;
    }
    #endregion

    #region Instance Fields
    ReusableArray<byte> _bytesReusable;
    #endregion
}
#endregion

#region Public Extensions
public static class ReferencedBytesExtensions
{
    #region Public Methods
    public static IReferencedBytes AsReferencedBytes(this byte[] bytes)
    {
        // The offset/length overload describes a segment of the array; Offset and Length then
        // report that segment.
        return new ReusableReferencedBytes(new ReusableArray<byte>(bytes));
    }

    public static IReferencedBytes AsReferencedBytes(this byte[] bytes, int offset, int length)
    {
        return new ReusableReferencedBytes(new ReusableArray<byte>(bytes, offset, length));
    }

    public static byte[] ToArray(this IReferencedBytes referencedBytes)
    {
        // Copies Length bytes starting at Offset in Buffer. For example, Offset 14 and Length 6
        // copy Buffer[14] through Buffer[19] into a new 6-byte array.
        var result = new byte[referencedBytes.Length];
        Buffer.BlockCopy(referencedBytes.Buffer, referencedBytes.Offset, result, 0, referencedBytes.Length);
        return result;
    }

    /// <summary>
    /// Bytes are compared through the indexers, so each implementation's own index mapping applies.
    /// A null other returns false, while a null referencedBytes throws when Length is read.
    /// </summary>
    public static bool ContentEquals(this IReferencedBytes referencedBytes, IReferencedBytes other)
    {
        if (null == other)
            return false;

        if (referencedBytes.Length != other.Length)
            return false;

        for (var index = 0; index < referencedBytes.Length; ++index)
        {
            if (referencedBytes[index] != other[index])
                return false;
        }
        return true;
    }
    #endregion
}
#endregion

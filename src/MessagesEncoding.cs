/*
 * Reference-counted views over shared byte buffers. ReusableReferencedBytes wraps a ReusableArray
 * and releases one consumer on Dispose. Each of its copies adds a consumer to the same array, so
 * the array stays held until every copy is disposed. ReferencedBytesSlice is an offset and length
 * window over another IReferencedBytes. It takes its own referenced copy of the source when
 * created and forwards consumer counting to that copy. The extension methods wrap plain arrays and
 * copy or compare contents through these views.
 */
using System;
using Gardalor;

#region ReferencedBytes

//Не защищён собственным счётчиком ссылок
public class ReferencedBytesSlice : IReferencedBytes
{
	/// <summary>
	/// This offset is relative to the wrapped bytes' own Offset. If the source has Offset 10 and
	/// the slice starts at 4, the Offset property returns 14, and index 2 reads source index 6,
	/// which is Buffer[16].
	/// </summary>
	readonly int _offset;
	readonly int _length;
	readonly IReferencedBytes _referencedBytes;

	public static IReferencedBytes CreateSlice(IReferencedBytes referencedBytes, int startIndex, int length)
	{
		return new ReferencedBytesSlice(referencedBytes, startIndex, length);
	}

	ReferencedBytesSlice(IReferencedBytes referencedBytes, int startIndex, int length)
	{
		if (referencedBytes == null)
			throw new ArgumentNullException("referencedBytes");
		// startIndex may equal Length, which gives an empty slice at the end. With Length 8, (8,
		// 0) is accepted, while (6, 3) is rejected because 6 + 3 exceeds 8.
		if (startIndex < 0 || startIndex > referencedBytes.Length)
			throw new ArgumentOutOfRangeException("startIndex");
		if (length < 0 || startIndex + length > referencedBytes.Length)
			throw new ArgumentOutOfRangeException("length");

		_offset = startIndex;
		_length = length;
		// The slice holds its own copy of the source, and Dispose releases that copy. For a
		// ReusableReferencedBytes source, this adds one consumer, so the buffer outlives a
		// disposed source while the slice is alive.
		_referencedBytes = (IReferencedBytes)referencedBytes.CreateReferencedCopy();
	}

	public void Dispose()
	{
		_referencedBytes.Dispose();
	}

	#region IReferencedBytesSegment's Members

	public IReferencedData CreateReferencedCopy()
	{
		// Each copy builds a new slice, which in turn takes another copy of the wrapped bytes.
		// Every copy therefore holds its own consumer and must be disposed separately.
		return CreateSlice(_referencedBytes, _offset, _length);
	}

	public int Offset
	{
		get { return _referencedBytes.Offset + _offset; }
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
		return CreateSlice(_referencedBytes, _offset, _length);
	}

	public IReferencedBytes CreateSubReferencedBytes(int startIndex, int length)
	{
		// startIndex is relative to this slice, and the new slice wraps this slice. A sub-slice at
		// 2 of a slice at 4 over a source at Offset 10 therefore has Offset 16.
		return CreateSlice(this, startIndex, length);
	}

	public byte this[int relativeIndex]
	{
		get { return _referencedBytes[_offset + relativeIndex]; }
		set { _referencedBytes[_offset + relativeIndex] = value; }
	}

	public void RetainConsumers(int count)
	{
		// The slice has no counter of its own: holders are counted on the bytes it wraps.
		_referencedBytes.RetainConsumers(count);
	}

	public void ReleaseConsumers(int count)
	{
		_referencedBytes.ReleaseConsumers(count);
	}
	#endregion

}

//Защищён собственным счётчиком ссылок
public class ReusableReferencedBytes : IReferencedBytes
{
	/// <summary>
	/// Becomes null on Dispose, and the members check it to throw ObjectDisposedException.
	/// </summary>
	ReusableArray<byte> _bytesReusable;

	public int Offset
	{
		get
		{
			if(_bytesReusable == null)
				throw new ObjectDisposedException("_bytesReusable == null");
			return _bytesReusable.Offset;
		}
	}

	public int Length
	{
		get
		{
			if (_bytesReusable == null)
				throw new ObjectDisposedException("_bytesReusable == null");
			return _bytesReusable.Length;
		}
	}

	public byte[] Buffer
	{
		get
		{
			if (_bytesReusable == null)
				throw new ObjectDisposedException("_bytesReusable == null");
			return _bytesReusable.Data;
		}
	}

	public byte this[int relativeIndex]
	{
		get
		{
			if (_bytesReusable == null)
				throw new ObjectDisposedException("_bytesReusable == null");
			return Buffer[Offset + relativeIndex];
		}
		set
		{
			if (_bytesReusable == null)
				throw new ObjectDisposedException("_bytesReusable == null");
			Buffer[Offset + relativeIndex] = value;
		}
	}

	public ReusableReferencedBytes(ReusableArray<byte> bytesReusable)
	{
		if (bytesReusable == null)
			throw new ArgumentNullException("bytesReusable");
		_bytesReusable = bytesReusable;
	}

	public IReferencedBytes CreateReferencedBytesCopy()
	{
		return (IReferencedBytes)CreateReferencedCopy();
	}

	public IReferencedBytes CreateSubReferencedBytes(int startIndex, int length)
	{
		return ReferencedBytesSlice.CreateSlice(this, startIndex, length);
	}

	#region IDisposable Members

	public void Dispose()
	{
		if (_bytesReusable != null)
		{
			// Releases the one consumer this holder stands for. Clearing the field makes a second
			// Dispose do nothing.
			_bytesReusable.DelConsumers(1);
			_bytesReusable = null;
		}
	}

	#endregion

	public byte[] ToByteArray()
	{
		return ByteArrayExtensions.ToByteArray(_bytesReusable);
	}

	public void RetainConsumers(int count)
	{
		_bytesReusable.AddConsumers(count);
	}

	public void ReleaseConsumers(int count)
	{
		// After Dispose, the field is null and this call does nothing.
		_bytesReusable?.DelConsumers(count);
	}

    #region IReferencedBytesSegment Members

    /// <summary>
    /// См. комментарии к соответствующему методу интерфейса IReferencedData.
    /// </summary>
    public IReferencedData CreateReferencedCopy()
    {
        if (_bytesReusable == null) throw new ObjectDisposedException("_bytesReusable == null");
        // The consumer is added before the new wrapper is created, and that wrapper's Dispose
        // releases exactly this consumer.
        _bytesReusable.AddConsumers(1);
        return new ReusableReferencedBytes(_bytesReusable);
    }

    public ReusableArray<byte> GetReusableArray()
    {
        if (_bytesReusable == null) throw new ObjectDisposedException("_bytesReusable == null");
        return _bytesReusable;
    }

    #endregion

}

public static class ReferencedBytesExtensions
{
    public static IReferencedBytes ToIReferencedBytes(this byte[] bytes)
    {
        return new ReusableReferencedBytes(new ReusableArray<byte>(bytes));
    }

    public static IReferencedBytes ToIReferencedBytes(this byte[] bytes, int offset, int length)
    {
        return new ReusableReferencedBytes(new ReusableArray<byte>(bytes, offset, length));
    }

    public static byte[] ToByteArray(this IReferencedBytes bytes)
    {
        // Copies Length bytes starting at Offset, so the result does not share the buffer. For
        // Offset 10 and Length 3, it returns Buffer[10..12].
        byte[] ret = new byte[bytes.Length];
        System.Buffer.BlockCopy(bytes.Buffer, bytes.Offset, ret, 0, bytes.Length);
        return ret;
    }

    /// <summary>
    /// Compares through the indexers, so the two views may have different offsets. A null other
    /// returns false, but a null receiver throws at bytes.Length.
    /// </summary>
    public static bool EqualBytes(this IReferencedBytes bytes, IReferencedBytes other)
    {
        if (other == null)
        {
            return false;
        }

        if (bytes.Length != other.Length)
        {
            return false;
        }

        for (int i = 0; i < bytes.Length; i++)
        {
            if (bytes[i] != other[i])
            {
                return false;
            }
        }

        return true;
    }
}

#endregion

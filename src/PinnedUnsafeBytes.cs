/*
 * Exposes a raw pointer into a managed byte buffer by pinning its own copy of the referenced
 * bytes. The pointer stays valid until Dispose unpins the buffer and releases that copy.
 */
using System;
using System.Runtime.InteropServices;
using Gardalor;

public class PinnedUnsafeBytes : IDisposable, IReferencedData, IUnsafeBytes
{
	private readonly IReferencedBytes _referencedBytes;
	private readonly GCHandle _pinHandle;
	private readonly int _offset;
	private readonly IntPtr _pointer;

	public PinnedUnsafeBytes(IReferencedBytes referencedBytes)
		: this(referencedBytes, 0)
	{
	}

	private PinnedUnsafeBytes(IReferencedBytes referencedBytes, int offset)
	{
		if (referencedBytes == null)
			throw new ArgumentNullException("referencedBytes");
		
		// ReSharper disable once SuggestBaseTypeForParameter
		_referencedBytes = referencedBytes.CreateReferencedBytesCopy(); // Создание копии защищает от внешних манипуляций

		GCHandle pinHandle = GCHandle.Alloc(_referencedBytes.Buffer, GCHandleType.Pinned);
		IntPtr pinPointer = pinHandle.AddrOfPinnedObject();
		// The pointer adds the buffer's own Offset to the extra offset. For example, Offset 16 and
		// offset 4 point 20 bytes into the pinned array, and Length is then the referenced Length
		// minus 4.
		_pointer = pinPointer + _referencedBytes.Offset + offset;

		_pinHandle = pinHandle;
		_offset = offset;
	}

	public void Dispose()
	{
		_pinHandle.Free();
		_referencedBytes.Dispose();
	}

	public IReferencedData CreateReferencedCopy()
	{
		return new PinnedUnsafeBytes(_referencedBytes, _offset);
	}

	public IntPtr Pointer { get { return _pointer; } }
	
	public int Length { get { return _referencedBytes.Length - _offset; } }

	/// <summary>
	/// Offsets add up across nested calls, and each result pins its own copy, so each one must be
	/// disposed separately.
	/// </summary>
	public IUnsafeBytes CreateSubBytes(int offset)
	{
		return new PinnedUnsafeBytes(_referencedBytes, _offset + offset);
	}
}

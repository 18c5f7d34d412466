using System;
using System.Diagnostics.CodeAnalysis;
using Gardalor;

/// <summary>
/// Класс-обертка для <see cref="IDecodedFrame"/>, позволяющий безопасно использовать данные.
/// </summary>
[SuppressMessage("ReSharper", "InconsistentlySynchronizedField")]
public class ReferencedBytesBasedOnDecoded : IDisposable, IReferencedData, IReferencedBytes
{
	/// <summary>
	/// Holds its own clone of the frame, so disposing this wrapper releases only that clone and the
	/// caller still owns and disposes the frame it passed in.
	/// </summary>
	private readonly IDecodedFrame _decodedFrame;
	private volatile bool _disposed;

	/// <summary>
	/// Возвращает новый <see cref="ReferencedBytesBasedOnDecoded"/>
	/// </summary>
	/// <param name="decodedVideoFrame">Данные, на основе которых будет сформирован новый объект</param>
	public static ReferencedBytesBasedOnDecoded FromDecodedVideoFrame(IDecodedFrame decodedVideoFrame)
	{
		return new ReferencedBytesBasedOnDecoded(decodedVideoFrame);
	}

	private ReferencedBytesBasedOnDecoded(IDecodedFrame decodedVideoFrame)
	{
		if (decodedVideoFrame == null)
			throw new ArgumentNullException("decodedVideoFrame");

		_decodedFrame = decodedVideoFrame.CloneFrame();
	}
	
	/// <summary>
	/// Освобождает ресурсы
	/// </summary>
	public void Dispose()
	{
		// The clone is released before the flag is set. After that, every member except Dispose
		// throws ObjectDisposedException.
		_decodedFrame.Dispose();
		_disposed = true;
	}

	/// <summary>
	/// Возвращает индекс первого байта в <see cref="Buffer"/>
	/// </summary>
	public int Offset{get { ThrowIfDisposed(); return 0; }}

	/// <summary>
	/// Возвращает количество байт в <see cref="Buffer"/>
	/// </summary>
	public int Length { get { ThrowIfDisposed(); return _decodedFrame.RawBytes.Length; } }

	/// <summary>
	/// Возвращает массив байт
	/// </summary>
	public byte[] Buffer{get { ThrowIfDisposed(); return _decodedFrame.RawBytes; }}

	/// <summary>
	/// Возвращает или показывает значение байта по относительному индексу. Относительный индекс, 0 - <see cref="Offset"/>, 1 - <see cref="Offset"/> + 1 и т.д.
	/// </summary>
	/// <param name="relativeIndex">Относительный индекс</param>
	public byte this[int relativeIndex]
	{
		// The index is relative to Offset, which is 0, so it maps straight onto RawBytes. An
		// out-of-range index throws from the array access.
		get { ThrowIfDisposed(); return _decodedFrame.RawBytes[relativeIndex]; }
		set { ThrowIfDisposed(); _decodedFrame.RawBytes[relativeIndex] = value; }
	}

	/// <summary>
	/// Создает и возвращает копию данного объекта
	/// </summary>
	public IReferencedData CreateReferencedCopy()
	{
		return CreateReferencedBytesCopy();
	}

	/// <summary>
	/// Создает и возвращает копию данного объекта
	/// </summary>
	public IReferencedBytes CreateReferencedBytesCopy()
	{
		ThrowIfDisposed();
		// Each copy clones the frame again through the constructor, so every copy must be disposed
		// on its own.
		return new ReferencedBytesBasedOnDecoded(_decodedFrame);
	}

	/// <summary>
	/// Создает и возвращает новый <see cref="IReferencedBytes"/>, представляющий часть данного <see cref="IReferencedBytes"/> в диапазоне от <paramref name="startIndex"/> до <paramref name="startIndex"/> + <paramref name="length"/>
	/// </summary>
	/// <param name="startIndex">Индекс первого байта (включительно). 0 - соответствует <see cref="Offset"/></param>
	/// <param name="length">Длина возвращаемого буфера</param>
	public IReferencedBytes CreateSubReferencedBytes(int startIndex, int length)
	{
		ThrowIfDisposed();
		// The slice is built on this object, so the index range is counted from Offset.
		return ReferencedBytesSlice.CreateSlice(this, startIndex, length);
	}

	private void ThrowIfDisposed()
	{
		if (_disposed)
			throw new ObjectDisposedException("ReferencedBytesBasedOnDecoded");
	}
}

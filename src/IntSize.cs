using System;
using Gardalor.Util;
using System.Windows;

/// <summary>
/// Non-negative integer size. The default struct value equals Empty (0,0).
/// </summary>
public struct IntSize : IEquatable<IntSize>
{
	/// <summary>
	/// создает выполнимый экземпляр этого вида
	/// </summary>
	public IntSize(int width, int height)
	{
		if (width < 0)
		{
			throw new ArgumentOutOfRangeException("width");
		}
		if (height < 0)
		{
			throw new ArgumentOutOfRangeException("height");
		}

		this.Width = width;
		this.Height = height;
	}

	public override string ToString()
	{
		return string.Format("({0},{1})", Width, Height);
	}

	#region Equalities

	public bool Equals(IntSize value)
	{
		return Width == value.Width && Height == value.Height;
	}

	#endregion

	#region BaseClass and equalities

	#region -> BaseClass Implementation <-

	/// <summary>
	/// Возвращает, равен ли текущий тип типу, указанному в параметре
	/// </summary>
	public override bool Equals(object arg)
	{
		return ((arg is IntSize) && ((IntSize)arg).Width == Width && ((IntSize)arg).Height == Height);
	}

	/// <summary>
	/// Получает хэш-код
	/// </summary>
	public override int GetHashCode()
	{
		// The XOR hash makes (w,h) and (h,w) collide, and also every square, where the hash is
		// always 0. This is legal but gives many collisions.
		return Width.GetHashCode() ^ Height.GetHashCode();
	}

	#endregion

	#region -> Equality implementation <-

	/// <summary>
	/// Оператор равенства
	/// </summary>
	public static bool operator == (IntSize a, IntSize b)
	{
		return a.Width == b.Width && a.Height == b.Height;
	}

	/// <summary>
	/// Оператор неравенства
	/// </summary>
	public static bool operator != (IntSize a, IntSize b)
	{
		return (a.Width != b.Width || a.Height != b.Height);
	}

	#endregion

	#endregion

	#region -> Match Validations <-

	public static readonly IntSize Empty = new IntSize(0, 0);

	/// <summary>
	/// Возвращает true, если размер равен пустому
	/// </summary>
	public bool IsEmpty
	{
		get
		{
			return Equals(Empty);
		}
	}

	#endregion

	#region -> Local Validations <-

	public readonly int Width;

	public readonly int Height;

	#endregion
}

using System;
using Gardalor.Util;
using System.Windows;

/// <summary>
/// Non-negative integer size. The default struct value equals Empty (0,0).
/// </summary>
public struct Int32Size : IEquatable<Int32Size>
{
	/// <summary>
	/// создает выполнимый экземпляр этого вида
	/// </summary>
	public Int32Size(int width, int height)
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

	public bool Equals(Int32Size value)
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
		return ((arg is Int32Size) && ((Int32Size)arg).Width == Width && ((Int32Size)arg).Height == Height);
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
	public static bool operator == (Int32Size a, Int32Size b)
	{
		return a.Width == b.Width && a.Height == b.Height;
	}

	/// <summary>
	/// Оператор неравенства
	/// </summary>
	public static bool operator != (Int32Size a, Int32Size b)
	{
		return (a.Width != b.Width || a.Height != b.Height);
	}

	#endregion

	#endregion

	#region -> Match Validations <-

	public static readonly Int32Size Empty = new Int32Size(0, 0);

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

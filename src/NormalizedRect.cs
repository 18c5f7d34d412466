using System;
using System.Windows;
using Gardalor;
using CommonTools;
using Gardalor.Util;

/// <summary>
/// Нормализованные границы прямоугольника
/// </summary>
public struct NormalizedRect : IEquatable<NormalizedRect>
{
	#region -> Предопределенные значения <-

	/// <summary>
	/// "Empty" is the full unit square (0,0,1,1), not a zero-area rectangle, so IsEmpty means
	/// "covers the whole frame".
	/// </summary>
	private static readonly NormalizedRect empty = new NormalizedRect(0.0, 0.0, 1.0, 1.0);

	private const double Epsilon = 1e-05;

	#endregion

	#region -> Вычислимые свойства <-

	public readonly double Left;
	public readonly double Top;
	public readonly double Width;
	public readonly double Height;

	/// <summary>
	/// Получить  true, если в настоящее время этот NormalizedRect представляет Empty .
	/// </summary>
	public bool IsEmpty
	{
		get { return Equals(Empty); }
	}

	public static NormalizedRect Empty
	{
		get { return empty; }
	}

	/// <summary>
	/// Сконструировать NormalizedRect с заданным левым, верхним, шириной, и высотой.
	/// </summary>
	public NormalizedRect(double left, double top, double width, double height)
	{
		// Every component is clamped to [0,1], then the size is cut so the rectangle stays inside
		// the unit square. For example, left 0.8 and width 0.5 give a width of 0.2.
		this.Left = MathComparableUtils<double>.Clamp(left, 0.0, 1.0);
		this.Top = MathComparableUtils<double>.Clamp(top, 0.0, 1.0);
		this.Width = MathComparableUtils<double>.Clamp(width, 0.0, 1.0);
		this.Height = MathComparableUtils<double>.Clamp(height, 0.0, 1.0);
		if (this.Width + this.Left > 1.0)
		{
			this.Width = 1.0 - this.Left;
		}
		if (this.Height + this.Top > 1.0)
		{
			this.Height = 1.0 - this.Top;
		}
	}
	#endregion

	#region Equality

	public bool Equals(NormalizedRect value)
	{
		// Tolerance comparison within 1e-5. GetHashCode uses exact values, so two rectangles that
		// are nearly equal can be Equal yet hash differently.
		return Math.Abs(Left - value.Left) < Epsilon && Math.Abs(Top - value.Top) < Epsilon
			&& Math.Abs(Width - value.Width) < Epsilon && Math.Abs(Height - value.Height) < Epsilon;
	}

	#endregion

	#region BaseClass and equalities

	#region -> BaseClass Implementation <-

	/// <summary>
	/// Возвращает, равен ли текущий тип типу, указанному в параметре
	/// </summary>
	public override bool Equals(object arg)
	{
		if (arg == null)
		{
			return false;
		}
		return (arg is NormalizedRect) && Equals((NormalizedRect)arg);
	}

	/// <summary>
	/// Получает хэш-код
	/// </summary>
	public override int GetHashCode()
	{
		return ((this.Left.GetHashCode() * 397 ^ this.Top.GetHashCode()) * 397 ^ this.Width.GetHashCode()) * 397 ^ this.Height.GetHashCode();
	}

	#endregion

	#region -> Equality implementation <-

	/// <summary>
	/// Оператор равенства
	/// </summary>
	public static bool operator == (NormalizedRect a, NormalizedRect b)
	{
		return a.Equals(b);
	}

	/// <summary>
	/// Оператор неравенства
	/// </summary>
	public static bool operator != (NormalizedRect a, NormalizedRect b)
	{
		return !a.Equals(b);
	}

	#endregion

	#endregion
}

using System;
using System.Windows.Forms;

namespace Gardalor
{
	/// <summary>
	/// Идентификаторы осей джойстика.
	/// </summary>
	[Serializable]
	[Obsolete( "Устарело от 12.03.2014" )]
	[GardalorSerializable]
	public enum JoystickAxises
	{
		/// <summary>
		/// Ось Х.
		/// </summary>
		X,

		/// <summary>
		/// Ось Y.
		/// </summary>
		Y,
		/// <summary>
		/// Ось Z.
		/// </summary>
		Z,

		/// <summary>
		/// Ось RX.
		/// </summary>
		RX,

		/// <summary>
		/// Ось RY.
		/// </summary>
		RY,

		/// <summary>
		/// Ось RZ.
		/// </summary>
		RZ
	}

	/// <summary>
	/// Положене оси.
	/// </summary>
	[Serializable]
	[Obsolete( "Устарело от 12.03.2014" )]
	[GardalorSerializable]
	public enum JoystickAxisDirection
	{
		/// <summary>
		/// Положительные значения.
		/// </summary>
		Positive = 0,

		/// <summary>
		/// Отрицательные значения.
		/// </summary>
		Negative = 1
	}

	/// <summary>
	/// Направление обзора.
	/// </summary>
	[Serializable]
	[GardalorSerializable]
	[Obsolete( "Устарело от 12.03.2014" )]
	public enum PointOfView
	{
		/// <summary>
		/// Влево.
		/// </summary>
		Left,

		/// <summary>
		/// Вверх.
		/// </summary>
		Top,

		/// <summary>
		/// Вправо.
		/// </summary>
		Right,

		/// <summary>
		/// Вниз.
		/// </summary>
		Bottom
	}
}

using System.Windows;
using System.Windows.Media;

/// <summary>
/// Contains usefull extension methods related with NormalizedRect.
/// </summary>
public static class NormalizedRectExtensions
{
	/// <summary>
	/// Transforms the NormalizedRect using the specified Matrix .
	/// </summary>
	public static NormalizedRect TransformBy(this NormalizedRect rectangle, Matrix matrix)
	{
		// Rect.Transform gives the bounding box of the transformed corners. The new NormalizedRect
		// clamps that box back into the unit square, so a part pushed outside is cut off.
		var rect = ToRect(rectangle);
		rect.Transform(matrix);
		return new NormalizedRect(rect.Left, rect.Top, rect.Width, rect.Height);
	}

	/// <summary>
	/// Converts normalized rect to the equivalent rect.
	/// </summary>
	public static Rect ToRect(this NormalizedRect rectangle)
	{
		return new Rect(rectangle.Left, rectangle.Top, rectangle.Width, rectangle.Height);
	}
}

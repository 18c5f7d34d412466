/// <summary>
/// Converts Bounds to a WPF Rect; TransformBounds returns the axis-aligned box that encloses the
/// rectangle after the matrix is applied.
/// </summary>
public static class RectExtensions
{
	public static Bounds TransformBounds(this Bounds rect, System.Windows.Media.Matrix matrix)
	{
		var wpfRect = rect.ToRect();
		wpfRect.Transform(matrix);

		return new Bounds(wpfRect.Left, wpfRect.Top, wpfRect.Width, wpfRect.Height);
	}

	public static System.Windows.Rect ToRect(this Bounds rect)
	{
		return new System.Windows.Rect(rect.Left, rect.Top, rect.Width, rect.Height);
	}
}

/*
 * Converts Bounds to a WPF Rect and back so a Matrix can be applied. Rect.Transform yields the
 * axis-aligned box around the transformed corners.
 */
using System.Windows.Media;

public static class RectExtensions
{
    public static Bounds Transform(this Bounds bounds, Matrix matrix)
    {
        var rect = ToRect(bounds);
        rect.Transform(matrix);
        return new Bounds(rect.Left, rect.Top, rect.Width, rect.Height);
    }

    public static System.Windows.Rect ToRect(this Bounds bounds)
    {
        return new System.Windows.Rect(bounds.Left, bounds.Top, bounds.Width, bounds.Height);
    }
}

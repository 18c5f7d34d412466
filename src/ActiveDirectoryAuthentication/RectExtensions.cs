/*
 * Converts a LayoutRect to a WPF Rect and back in order to apply a Matrix transform.
 */
using System.Windows;
using System.Windows.Media;

namespace ActiveDirectoryAuthentication
{
  public static class RectExtensions
  {
    public static FPuwtrlniVJtOi8EbWOB.LayoutRect TransformRect(
      this FPuwtrlniVJtOi8EbWOB.LayoutRect rect, Matrix transformMatrix)
    {
      //for speed we use Rectange class to transform
      var tmpRectange = rect.ToWpfRect();
      // Rect is a struct, so Transform changes only this local copy, replacing it with the
      // axis-aligned bounds of the transformed corners.
      tmpRectange.Transform(transformMatrix);
      return new FPuwtrlniVJtOi8EbWOB.LayoutRect(tmpRectange.Left, tmpRectange.Top, tmpRectange.Width,
        tmpRectange.Height);
    }

    public static Rect ToWpfRect(this FPuwtrlniVJtOi8EbWOB.LayoutRect rect)
    {
      return new Rect(rect.Left, rect.Top, rect.Width, rect.Height);
    }
  }
}

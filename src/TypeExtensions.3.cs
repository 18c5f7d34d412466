using System;
using System.Linq;

internal static class TypeExtensions
{
  /// <summary>
  /// True for T itself as well as for subclasses and implemented interfaces.
  /// </summary>
  public static Boolean InheritsFrom<T>(this System.Type a) {
    if (a == null)
       throw new System.ArgumentNullException("type");

    return typeof (T).IsAssignableFrom(a);
  }

  public static Boolean HasCustomAttribute(this System.Type a, System.Type b) {
    // Passing true also finds attributes declared on base classes.
    if (!a.GetCustomAttributes(b, true).Any() )
       return false;

    return true;
  }
}

using System;
using System.Linq;

internal static class TypeExtensions
{
  /// <summary>
  /// True for T itself as well as for subclasses and implemented interfaces.
  /// </summary>
  public static Boolean InheritsFrom<T>(this System.Type type) {
    if (type == null)
       throw new System.ArgumentNullException("type");

    return typeof (T).IsAssignableFrom(type);
  }

  public static Boolean HasCustomAttribute(this System.Type type, System.Type attributeType) {
    // Passing true also finds attributes declared on base classes.
    if (!type.GetCustomAttributes(attributeType, true).Any() )
       return false;

    return true;
  }
}

using System;
using System.Linq;

internal static class TypeExtensions
{
    /// <summary>
    /// Also true when type is T itself, or when T is an interface it implements.
    /// </summary>
    public static bool IsDerivedFrom<T>(this Type type)
    {
        if (type == null) {
            throw new ArgumentNullException("type");
        }
        return typeof(T).IsAssignableFrom(type);
    }

    /// <summary>
    /// Inherited attributes count as well, because inherit is passed as true.
    /// </summary>
    public static bool HasCustomAttribute(this Type type, Type attributeType)
    {
        if (!type.GetCustomAttributes(attributeType, true).Any())
        {
            return false;
        }
        return true;
    }
}

using System;
using System.Linq;

/// <summary>
/// Вспомогательные методы для работы с Type.
/// </summary>
internal static class TypeExtensions
{
    /// <summary>
    /// true - если тип наследует либо реализует T.
    /// </summary>
    public static bool IsAssignableTo<T>(this Type type)
    {
        if (type == null) {
            throw new ArgumentNullException("type");
        }

        // Order is reversed from the method name: typeof(T) must accept a value of type.
        return typeof(T).IsAssignableFrom(type);
    }

    /// <summary>
    /// Inherited attributes count too, because the inherit flag is true; a null type throws, unlike
    /// IsAssignableTo's explicit check.
    /// </summary>
    public static bool HasAttribute(this Type type, Type attributeType)
    {
        if (!type.GetCustomAttributes(attributeType, true).Any()) {
            return false;
        }

        return true;
    }
}

using System;

namespace Gardalor.Util
{
    public static class SimpleTypeExtensions
    {
        /// <summary>
        /// A value written as one piece of text: primitives, enums, string, decimal, date and time values, Guid, and
        /// nullable forms of these.
        /// </summary>
        public static bool IsSimpleType(this Type type)
        {
            Type underlying = Nullable.GetUnderlyingType(type);
            if (underlying != null)
                type = underlying;

            return type.IsPrimitive
                   || type.IsEnum
                   || type == typeof(string)
                   || type == typeof(decimal)
                   || type == typeof(DateTime)
                   || type == typeof(DateTimeOffset)
                   || type == typeof(TimeSpan)
                   || type == typeof(Guid);
        }
    }
}

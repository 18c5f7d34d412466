/*
 * Tells whether a type is assignable to T, including T itself.
 */
using System;

public static class TypeExtensions {
	public static bool IsSubtypeOf<T>(this Type type) {
		if (type == null) {
			throw new ArgumentNullException("type");
		}
		return typeof(T).IsAssignableFrom(type);
	}
}

/*
 * Tells whether an exception, or any exception in its InnerException chain, has exactly the given
 * type.
 */
using System;

public static partial class ExceptionExtensions
{
	public static bool HasExceptionOfType(this Exception bException, Type type)
	{
		if (bException.GetType() == type)
			return true;

		// Matching compares exact types, so subclasses of type do not count.
		for (var ex = bException.InnerException; ex != null; ex = ex.InnerException)
		{
			if (ex.GetType() == type)
				return true;
		}

		return false;
	}
}

using System;

/// <summary>
/// Расширения для исключений
/// </summary>
public static partial class ExceptionExtensions
{
	/// <summary>
	/// Возвращает true, если исключение или одно из вложенных в него исключений имеет указанный тип
	/// </summary>
	public static bool HasExceptionOfType(this Exception exception, Type type)
	{
		if (exception.GetType() == type)
		{
			return true;
		}
		// Walks only the InnerException chain. It checks for the exact type, not subclasses, and
		// does not look inside the inner lists of an AggregateException.
		for (var inner = exception.InnerException; inner != null; inner = inner.InnerException)
		{
			if (inner.GetType() == type)
			{
				return true;
			}
		}
		return false;
	}
}

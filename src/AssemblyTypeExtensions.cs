using System;
using System.Linq;
using System.Reflection;
using Gardalor.Core;

internal static class AssemblyTypeExtensions
{
	/// <summary>
	/// Получает типы, реализующие интерфейс T из сборки
	/// </summary>
	internal static Type[] GetTypesMatching<T>(this Assembly assembly)
	{
		if (assembly == null)
		{
			throw new ArgumentNullException("assembly");
		}

		try
		{
			// IsSubtypeOf decides the match; it may include T itself.
			return (from type in assembly.GetTypes() where TypeExtensions2.IsSubtypeOf<T>(type) select type).ToArray();
		}
		catch (Exception e)
		{
			var loaderExStr = "LoaderExceptions:";
			// Only ReflectionTypeLoadException carries the per-type loader errors; other
			// exceptions give an empty list in the message.
			var ex = e as ReflectionTypeLoadException;
			if (ex != null)
			{
				foreach (var l in ex.LoaderExceptions)
					loaderExStr += l + "\n";
			}
			// The inner exception is not attached; the message text is the only diagnostic kept.
			throw new ServicesRegistrationException("Error receiving types " + typeof(T).FullName + " From the assembly " + assembly.FullName + ".Most likely the assembly is outdated.Details: " + loaderExStr + ".");
		}
	}
}

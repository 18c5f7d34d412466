/*
 * Finds the types in an assembly that TypeHelper.IsDispatchableType<T> accepts, and turns any load
 * failure into a ServicesRegistrationException that carries the loader errors.
 */
using System;
using System.Linq;
using System.Reflection;

internal static class AssemblyTypeExtensions
{
	internal static Type[] GetDerivedTypes<T>(this Assembly assembly)
	{
		if (assembly == null)
			throw new ArgumentNullException("assembly");

		try
		{
			return assembly.GetTypes()
										 .Where(type => TypeHelper.IsDispatchableType<T>(type)).ToArray();
		}
		catch (Exception e)
		{
			String loader = "LoaderExceptions:";
			// Only a ReflectionTypeLoadException carries per-type loader errors. For any other
			// exception the message ends with just the bare label.
			var ex = e as System.Reflection.ReflectionTypeLoadException;
			if (ex != null)
			{
				foreach (var exc in ex.LoaderExceptions)
					loader += exc.ToString() + "\n";
			}

			throw new Gardalor.Core.ServicesRegistrationException(
				string.Format("Ошибка при получении типов {0} из сборки {1}. Скорее всего сборка устарела. Подробности: {2}.", typeof(T).FullName, assembly.FullName, loader));
		}
	}
}

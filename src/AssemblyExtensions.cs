/*
 * Returns the types of an assembly that TypeExtensions.IsDerivedFrom accepts for T. Any failure
 * while listing them becomes a ServicesRegistrationException that carries the loader details.
 */
using System.Linq;
using System.Reflection;

internal static class AssemblyExtensions
{
    internal static System.Type[] GetDerivedTypes<T>(this Assembly assembly)
    {
        if (assembly == null)
        {
            throw new System.ArgumentNullException("assembly");
        }
        try
        {
            return assembly.GetTypes().Where(type => TypeExtensions.IsDerivedFrom<T>(type)).ToArray();
        }
        catch (System.Exception exception)
        {
            // Only a ReflectionTypeLoadException adds text after this label, one loader exception
            // per line; other failures leave just the label.
            var details = "LoaderExceptions:";
            System.Reflection.ReflectionTypeLoadException loadException = exception as System.Reflection.ReflectionTypeLoadException;
            if (loadException != null)
            {
                foreach (var loaderException in loadException.LoaderExceptions)
                {
                    details += loaderException.ToString() + "\n";
                }
            }
            throw new Gardalor.Core.ServicesRegistrationException(string.Format("Ошибка при получении типов {0} из сборки {1}. Скорее всего сборка устарела. Подробности: {2}.", typeof(T).FullName, assembly.FullName, details));
        }
    }
}

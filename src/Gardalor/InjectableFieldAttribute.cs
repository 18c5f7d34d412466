using System;

namespace Gardalor
{
    /// <summary>
    /// Marks a non-public field that IFieldDependenciesInjector fills with a service of its type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class InjectableFieldAttribute : Attribute
    {
    }
}

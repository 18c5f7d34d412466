using System;

namespace Gardalor
{
    /// <summary>
    /// Marks a plugin class whose settings must be filled in before it can work.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class PluginHasRequiredSettingsAttribute : Attribute
    {
    }
}

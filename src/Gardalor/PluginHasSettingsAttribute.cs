using System;

namespace Gardalor
{
    /// <summary>
    /// Marks a plugin class that has settings of its own.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class PluginHasSettingsAttribute : Attribute
    {
    }
}

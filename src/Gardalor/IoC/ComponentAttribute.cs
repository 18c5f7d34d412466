using System;

namespace Gardalor.IoC
{
    /// <summary>
    /// Marks a class that the container holds as a service component (PluginLicenseControllersStorage,
    /// PluginTrialLicenseExpiringMonitor); the registrars register such classes by their service
    /// interfaces, and nothing reads the mark itself.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class ComponentAttribute : Attribute
    {
    }
}

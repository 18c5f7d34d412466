/*
 * Maps plugin ids to their license controllers. RegisterController fills the map, and it is read
 * through TryGetController or as a whole.
 */
using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.IoC;
using Gardalor.PluginsLicensing;

[Component]
public class PluginLicenseControllersStorage : IService, IPluginLicenseRegistry
{
    private readonly Dictionary<Guid, IPluginLicenseController> _controllers =
        new Dictionary<Guid, IPluginLicenseController>();

    /// <summary>
    /// Dictionary.Add throws ArgumentException if the plugin id is already registered.
    /// </summary>
    public void RegisterController(Guid pluginId, IPluginLicenseController controller)
    {
        _controllers.Add(pluginId, controller);
    }

    /// <summary>
    /// Returns the live dictionary itself, so callers share it and can change it.
    /// </summary>
    public Dictionary<Guid, IPluginLicenseController> GetControllers()
    {
        return _controllers;
    }

    public bool TryGetController(Guid pluginId, out IPluginLicenseController controller)
    {
        return _controllers.TryGetValue(pluginId, out controller);
    }
}

/*
 * Service that maps plugin Guids to license controllers: it can register one, return all of them
 * as a dictionary, or try to get one by id.
 */
using Gardalor;
using Gardalor.PluginsLicensing;
using System;
using System.Collections.Generic;

public interface IPluginLicenseRegistry : IService
{
    void RegisterController(Guid pluginId, IPluginLicenseController licenseController);
    Dictionary<Guid, IPluginLicenseController> GetControllers();
    
    bool TryGetController(Guid pluginId, out IPluginLicenseController pluginLicenseController);
}

/*
 * Keeps plugin licence controllers keyed by plugin id, with registration, lookup and enumeration.
 */
using Gardalor;
using Gardalor.PluginsLicensing;
using System;
using System.Collections.Generic;

public class PluginLicenseRegistry : IService, IPluginLicenseRegistry
{
	public void RegisterController(Guid pluginId, IPluginLicenseController pluginLicenseController)
	{
		// Dictionary.Add throws ArgumentException if this plugin id is already registered.
		_controllers.Add(pluginId, pluginLicenseController);
	}

	public Dictionary<Guid, IPluginLicenseController> GetControllers()
	{
		// This returns the live internal dictionary, so callers see later registrations.
		return _controllers;
	}

	public bool TryGetController(Guid pluginId, out IPluginLicenseController pluginLicenseController)
	{
		return _controllers.TryGetValue(pluginId, out pluginLicenseController);
	}

	private readonly Dictionary<Guid, IPluginLicenseController> _controllers =
		new Dictionary<Guid, IPluginLicenseController>();
}

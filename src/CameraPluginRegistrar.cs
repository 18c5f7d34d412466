/*
 * Registers camera plugin assemblies with a service container, choosing their source by whether
 * the IP device pack locator names an existing directory. Without one, it loads either two fixed
 * libraries next to the executable (when EnvironmentHelper.IsGuardEnabled is true) or every
 * loadable DLL under Plugins/Cameras, then registers a NullIpDevicePackInfo. With one, it requires
 * version 1.12.0, loads the DLLs in that directory and registers an IpDevicePackInfo. Both paths
 * end in RegisterPluginsInAssemblies, which needs the container to also implement IPluginRegistry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Gardalor;
using Gardalor.PlatformDependent.IpDevicePack;
using Gardalor.PlatformDependent.IpDevicePack.Exceptions;

public class CameraPluginRegistrar
{
	private readonly IMcLogger logger;

	private readonly IIpDevicePackLocator ipDevicePackLocator;

	/// <summary>
	/// Recomputed on each read; it resolves to Plugins\Cameras beside the executable.
	/// </summary>
	private string DefaultPluginPath =>
		Path.Combine(AppEnvironment.ExecutableDirectory, "Plugins", "Cameras");

	public CameraPluginRegistrar(IMcLogger logger,
		IIpDevicePackLocator ipDevicePackLocator)
	{
		if (logger == null)
		{
			throw new ArgumentNullException("logger");
		}
		if (ipDevicePackLocator == null)
		{
			throw new ArgumentNullException("ipDevicePackLocator");
		}

		this.logger = logger;
		this.ipDevicePackLocator = ipDevicePackLocator;
	}

	public void RegisterCameraPlugins(IServiceContainer serviceRegistrator)
	{
		// The locator's GetChannelName result is used as the pack's directory path; a null, empty
		// or missing directory takes the no-pack branch.
		var ip_device_path = ipDevicePackLocator.GetChannelName();

		if (string.IsNullOrEmpty(ip_device_path) || !Directory.Exists(ip_device_path))
		{
			logger.LogDebug("Not detected IP Device Pack, plugins will be downloaded as usual");

			if (EnvironmentHelper.IsGuardEnabled())
			{
				RegisterPluginsForNetcore(serviceRegistrator);
			}
			else
			{
				RegisterPluginsFromFolder(DefaultPluginPath, serviceRegistrator);
			}

			var ip_device_pack_unavailable = new NullIpDevicePackInfo();
			serviceRegistrator.RegisterInstance<IVersionedService>(ip_device_pack_unavailable);
		}
		else
		{
			logger.LogDebug("IP Device Pack detected, try to upload assembly ...");

			var assembly_version = ipDevicePackLocator.GetMinimumVersion();
			var compatible_version = ipDevicePackLocator.GetCurrentVersion();
			var kernel_version = new Version("1.12.0");

			// Only an exact match with 1.12.0 continues; any other current version stops
			// registration with BadIpDevicePackException, which is thrown before the try below and
			// so is not wrapped.
			if (compatible_version != kernel_version)
			{
				throw new BadIpDevicePackException($"IP DEVICE PACK version ({assembly_version}) is not compatible with the current version of the kernel ({kernel_version})");
			}

			try
			{
				RegisterPluginsFromFolder(ip_device_path, serviceRegistrator);
			}
			catch (Exception e)
			{
				throw new Gardalor.Core.ServicesRegistrationException(
					"An unforeseen error occurred during iPdevicePack registration",
					e);
			}
			var info = new IpDevicePackInfo(assembly_version);
			serviceRegistrator.RegisterInstance<IVersionedService>(info);
			logger.LogInfo(
				$"Ip Device Pack registration were successful. Version={assembly_version}");
		}

		logger.LogDebug("!!! End of registration of camera plugins'" + ip_device_path + "'.");
	}

	private void RegisterPluginsFromFolder(string folder, IServiceContainer serviceRegistrator)
	{
		logger.LogDebug("!!! registration of camera plugins from the folder '" + folder + "'.");

		if (!Directory.Exists(folder))
		{
			logger.LogDebug("The folder was not found: " + folder);
			return;
		}

		var directoryInfo = new DirectoryInfo(folder);
		// AllDirectories includes DLLs in every subfolder, not just the top level.
		var plugin_dll = new List<FileInfo>(directoryInfo.GetFiles("*.dll", SearchOption.AllDirectories));

		logger.LogDebug(plugin_dll
			.Aggregate("The following libraries are found in the folder: \r\n",
				(current, dll) => current + (dll.FullName + "\r\n")));

		// IsValidDll loads each file to test it, so this filter brings every loadable assembly
		// into the process before any plugin is registered.
		var plugins_to_register = plugin_dll
			.Where(IsValidDll)
			.Select(dll => dll.FullName)
			.ToList();

		logger.LogDebug(plugins_to_register.Aggregate(
			"Types of only these libraries are loaded: \r\n",
			(current, dllFullname) => current + (dllFullname + "\r\n")));

		RegisterPluginsInAssemblies(serviceRegistrator, plugins_to_register);
	}

	private void RegisterPluginsForNetcore(IServiceContainer serviceRegistrator)
	{
		logger.LogDebug("!!! Camera plugins registration for Netcore");

		var plugins_to_register = new List<string>
		{
			Path.Combine(AppEnvironment.ExecutableDirectory, ComponentPaths.CameraLibraryNames.BasicLibraryName),
			Path.Combine(AppEnvironment.ExecutableDirectory, ComponentPaths.CameraLibraryNames.PrimCamLibraryName),
		};

		RegisterPluginsInAssemblies(serviceRegistrator, plugins_to_register);
	}

	private void RegisterPluginsInAssemblies(IServiceContainer serviceRegistrator, List<string> plugins_to_register)
	{
		var composable_loader = serviceRegistrator as IPluginRegistry;
		// A container without IPluginRegistry gets one error log and no plugins; no exception is
		// raised, so startup carries on.
		if (composable_loader == null)
		{
			logger.LogError("Mistake!The interface " +
			                "is transmitted to register camera plugins, does not know how to register them." +
			                "Camera plugins are loaded will not. (The service registrar is implicitly stepping towards the recorder of plugins, make sure that it implements the desired interface.)");
		}

		foreach (var plugin in plugins_to_register)
		{
			if (composable_loader != null)
			{
				composable_loader.Initialize(new IGardalorAssembly(plugin));
			}
		}
	}

	private static bool IsValidDll(FileInfo file)
	{
		// Any failure from LoadFrom or GetTypes, such as a native DLL or a missing dependency,
		// marks the file invalid; an assembly that loads stays loaded even if it holds no plugin.
		try
		{
			Assembly.LoadFrom(file.FullName).GetTypes();
			return true;
		}
		catch (Exception)
		{
			return false;
		}
	}
}

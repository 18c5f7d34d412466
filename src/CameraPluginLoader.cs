/*
 * Finds camera plugin assemblies, registers each as a PluginAssembly descriptor, and then
 * registers an IDevicePackRegistration instance that describes where the plugins came from. When
 * the locator's directory is missing, plugins come from every loadable DLL under Plugins\Cameras,
 * or on .NET Core from two fixed files next to the executable. Otherwise the pack's version must
 * equal 1.12.0, and its folder is scanned the same way. Descriptors are registered only when the
 * service registry also implements IPluginRegistry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Gardalor;
using Gardalor.Core;
using Gardalor.PlatformDependent.IpDevicePack;
using Gardalor.PlatformDependent.IpDevicePack.Exceptions;

/// <summary>
/// Регистратор плагинов цифровых камер.
/// </summary>
public class CameraPluginLoader
{
    private readonly IMcLogger _logger;
    private readonly IVersionStatus _ipDevicePackLocator;

    /// <summary>
    /// Папка, в которой лежат плагины цифровых камер.
    /// </summary>
    private string _pluginsFolder
    {
        // Recomputed on every read and resolved against the executable directory, not the working
        // directory.
        get { return Path.Combine(AppEnvironment.ExecutableDirectory, "Plugins", "Cameras"); }
    }

    /// <summary>
    /// Both dependencies are required; a null for either one throws before any field is set.
    /// </summary>
    public CameraPluginLoader(IMcLogger logger, IVersionStatus ipDevicePackLocator)
    {
        if (logger == null)
        {
            throw new ArgumentNullException("logger");
        }

        if (ipDevicePackLocator == null)
        {
            throw new ArgumentNullException("ipDevicePackLocator");
        }

        _logger = logger;
        _ipDevicePackLocator = ipDevicePackLocator;
    }

    /// <summary>
    /// Регистрирует плагины цифровых камер.
    /// </summary>
    public void RegisterPlugins(IServiceRegistry services)
    {
        // The value from GetProductName is treated as the pack's directory; null, empty or a path
        // with no existing directory falls through to the default plugin sources.
        var ipDevicePackPath = _ipDevicePackLocator.GetProductName();

        if (string.IsNullOrEmpty(ipDevicePackPath) || !Directory.Exists(ipDevicePackPath))
        {
            _logger.LogDebug("Не обнаружен ip device pack, плагины будут загружены как обычно");

            if (!PlatformDetector.IsNetCore())
            {
                RegisterCommonPlugins(_pluginsFolder, services);
            }
            else
            {
                RegisterNetCorePlugins(services);
            }

            // In this branch the registered pack info is always a DefaultDevicePackRegistration,
            // whichever plugin source was used.
            IDevicePackRegistration psInfo = new DefaultDevicePackRegistration();

            services.RegisterInstance<IDevicePackRegistration>(psInfo);
        }
        else
        {
            _logger.LogDebug("Обнаружен ip device pack, попытка загрузить сборки...");

            var ipDevicePackInfo = _ipDevicePackLocator.GetInstalledVersion();
            var ipDevicePackVersion = _ipDevicePackLocator.GetLatestVersion();
            var requiredIpDevicePackVersion = new Version("1.12.0");

            // Version equality is exact, so 1.12.1 or 1.13.0 throws here and nothing from the pack
            // is registered; the message reports the installed info and the required version.
            if (ipDevicePackVersion != requiredIpDevicePackVersion)
            {
                const string exceptionInfo = @"Версия ip device pack ({0}) не совместима с текущей версией ядра ({1})";

                throw new BadIpDevicePackException(string.Format(exceptionInfo, ipDevicePackInfo, requiredIpDevicePackVersion));
            }

            // Any failure while scanning or registering the pack's folder is rethrown as
            // ServicesRegistrationException, with the original kept as the inner exception.
            try
            {
                RegisterCommonPlugins(ipDevicePackPath, services);
            }
            catch (Exception e)
            {
                throw new ServicesRegistrationException("Произошла непредвиденая ошибка во время регистрации IpDevicePack", e);
            }

            // Reached only if registration did not throw, so the pack info is not registered after
            // a failed scan.
            IDevicePackRegistration psInfo = new IpDevicePackInfo(ipDevicePackInfo);

            services.RegisterInstance<IDevicePackRegistration>(psInfo);
            _logger.LogInfo(string.Format("Ip Device Pack registration were successful. Version={0}", ipDevicePackInfo));
        }

        _logger.LogDebug(string.Format("!!!Конец регистрации плагинов камер'{0}'.", ipDevicePackPath));
    }

    private void RegisterCommonPlugins(string pluginsFoldersPath, IServiceRegistry services)
    {
        _logger.LogDebug(string.Format("!!!Регистрации плагинов камер из папки '{0}'.", pluginsFoldersPath));

        // A missing folder is logged and skipped rather than treated as an error, so nothing is
        // registered from it.
        if (!Directory.Exists(pluginsFoldersPath))
        {
            _logger.LogDebug("Папка не найдена: " + pluginsFoldersPath);
            return;
        }

        var info = new DirectoryInfo(pluginsFoldersPath);

        // Searches all subfolders, so a DLL nested at any depth below the folder is a candidate.
        var dllFiles = new List<FileInfo>(info.GetFiles("*.dll", SearchOption.AllDirectories));
        _logger.LogDebug(dllFiles.Aggregate("В папке найдены следующие библиотеки:\r\n", (current, dll) => current + (dll.FullName + "\r\n")));

        // Each candidate is loaded to test it, and only those whose types all resolve are passed
        // on for registration.
        var libraries = dllFiles.Where(DllHaveTypes).Select(dll => dll.FullName).ToList();
        _logger.LogDebug(libraries.Aggregate("Загружаются типы только из этих библиотек:\r\n", (current, dllFullname) => current + (dllFullname + "\r\n")));

        RegisterPluginsFromLibraries(services, libraries);
    }

    private void RegisterNetCorePlugins(IServiceRegistry services)
    {
        _logger.LogDebug("!!!Регистрации плагинов камер для NetCore");

        // These paths are not checked for existence; they are handed to the registry even if the
        // files are absent.
        var libraries = new List<string>
        {
            Path.Combine(AppEnvironment.ExecutableDirectory, ModulePaths.CameraPluginNames.BasicPlugin),
            Path.Combine(AppEnvironment.ExecutableDirectory, ModulePaths.CameraPluginNames.PrimCamPlugin)
        };

        RegisterPluginsFromLibraries(services, libraries);
    }

    private void RegisterPluginsFromLibraries(IServiceRegistry services, List<string> libraries)
    {
        // If the registry does not also implement IPluginRegistry, an error is logged and the loop
        // below registers nothing.
        var announcer = services as IPluginRegistry;

        if (announcer == null)
        {
            _logger.LogError("Ошибка! Интерфейс переданый для регистрации плагинов камер, не умеет их регистрировать. Плагины камер загружены не будут. (Регистратор сервисов неявно кастуется к регистратору плагинов, убедитесь что он реализует нужный интерфейс.)");
        }

        foreach (var lib in libraries)
        {
            if (announcer != null)
            {
                announcer.RegisterDescriptor(new PluginAssembly(lib));
            }
        }
    }

    private static bool DllHaveTypes(FileInfo dllPath)
    {
        try
        {
            // LoadFrom throws for files that are not managed assemblies, and GetTypes throws when
            // any type cannot be loaded; either way the DLL is excluded instead of failing the
            // scan.
            Assembly.LoadFrom(dllPath.FullName).GetTypes();
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }
}

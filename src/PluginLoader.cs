/*
 * Loads plugin assemblies from a list file through IocFile and passes each one to three
 * registration steps: component modules, services with reports, and message-bus dispatch. The
 * loaded list is kept in _pluginInfos, so all three steps reuse the same assemblies. A failure for
 * one plugin within a step is logged and skipped, so the remaining plugins still register. A
 * failure of the loading itself is rethrown as GardalorException.
 */
using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.GUI.Reports;

/// <summary>
/// Регистратор сервисов
/// </summary>
internal sealed class PluginLoader
{
    private IEnumerable<IGardalorAssembly> _pluginInfos;

    private readonly IMcLogger _logger;
    
    private readonly IocFile _loader;
    
    public PluginLoader(IMcLogger logger, string fullPathToPluginsList)
        :this(logger, fullPathToPluginsList, default(FlagPair))
    { }

    public PluginLoader(IMcLogger logger, string fullPathToPluginsList, FlagPair flags)
    {
        if (logger == null)
        {
            throw new ArgumentNullException(nameof(logger));
        }

        if (fullPathToPluginsList == null)
        {
            throw new ArgumentNullException(nameof(fullPathToPluginsList));
        }

        _logger = logger;
        _loader = new IocFile(fullPathToPluginsList, flags);
    }

    public void RegisterModules(IComponentRegistry componentRegistry)
    {
        foreach (var pluginInfo in LoadPluginInfos())
        {
            try
            {
                componentRegistry.RegisterComponentWithFactory<RegistrationModule>(pluginInfo);
            }
            catch (Exception exception)
            {
                _logger.LogException(exception, $"An error occurred while trying to register the modules from the plugin {pluginInfo}.");
            }
        }
    }

    public void RegisterServices(IServiceContainer serviceContainer)
    {
        // If the container is not an IPluginRegistry, the error is logged but the loop still runs:
        // reports are registered and only Initialize is skipped through the null-conditional call.
        var pluginRegistry = serviceContainer as IPluginRegistry;
        if (pluginRegistry == null)
        {
            _logger.LogError("Mistake!The transmitted interface for the registration of plugins cannot register them.Plugins will not be loaded. (The service registrar is implicitly stepping towards the recorder of plugins, make sure that it implements the desired interface.)");
        }
        foreach (var pluginInfo in LoadPluginInfos())
        {
            try
            {
                serviceContainer.RegisterFactory<IPluginReport, IPluginReport>(pluginInfo);
                pluginRegistry?.Initialize(pluginInfo);
            }
            catch (Exception exception)
            {
                _logger.LogException(exception, $"An error occurred while trying to register plugins or reports from the assembly of plugins {pluginInfo}.");
            }
        }
    }

    public void PrepareModuleRegistration(IMessageBus messageBus)
    {
        foreach (var pluginInfo in LoadPluginInfos())
        {
            try
            {
                messageBus.Dispatch(pluginInfo);
            }
            catch (Exception exception)
            {
                _logger.LogException(exception, $"An error occurred while trying to register query handlers from the plugin {pluginInfo}.");
            }
        }
    }

    private IEnumerable<IGardalorAssembly> LoadPluginInfos()
    {
        // The list is reused after a successful load. If loading threw, _pluginInfos stays null
        // and the next call tries again.
        if (_pluginInfos != null)
        {
            return _pluginInfos;
        }

        try
        {
            var loadingResult = _loader.LoadPlugins();
            _pluginInfos = loadingResult.LoadedPlugins;

            // Errors for individual plugins are only logged, and the plugins that did load are
            // still returned.
            foreach (var innerException in loadingResult.LoadErrors.InnerExceptions)
            {
                _logger.LogException(innerException, "Error registration plugin.");
            }
        }
        catch (Exception exception)
        {
            // LoadPluginInfos is called outside the per-plugin try blocks, so this exception
            // escapes from RegisterModules, RegisterServices and PrepareModuleRegistration.
            throw new GardalorException("Unknown error while loading plugins.", exception);
        }

        return _pluginInfos;
    }
}

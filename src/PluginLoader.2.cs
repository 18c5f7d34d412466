/*
 * Finds plugin assemblies once and feeds the same list into three registration steps: modules,
 * reports with host registration, and request handlers. ProcessPlugins runs the finder on first
 * use, keeps the found list and logs each load error. Each loop catches and logs failures per
 * plugin, so one failing assembly does not stop the others.
 */
using System;
using System.Collections.Generic;

sealed class PluginLoader
{
    private IEnumerable<AssemblyReference> _cachedPluginsList;
    private readonly Gardalor.IMcLogger _logger;
    private readonly PluginFinder _pluginFinder;

    public PluginLoader(Gardalor.IMcLogger logger, string fullPathToPluginsList) : this(logger, fullPathToPluginsList, default(SelectionFlags))
    {
    }

    public PluginLoader(Gardalor.IMcLogger logger, string fullPathToPluginsList, SelectionFlags pluginsProduct)
    {
        if(logger == null)
            throw new System.ArgumentNullException("logger");
        if(fullPathToPluginsList == null)
            throw new System.ArgumentNullException("fullPathToPluginsList");

        _logger = logger;
        _pluginFinder = new PluginFinder(fullPathToPluginsList, pluginsProduct);
    }

    public void RegisterModules(ILocalServiceRegistry plugRegister)
    {
        foreach (var plugin in ProcessPlugins())
        {
            try
            {
                plugRegister.AddService<IModule>(plugin);
            }
            catch (System.Exception ex)
            {
                _logger.LogException(ex, string.Format("Произошла ошибка при попытке зарегистрировать модули из плагина {0}.", plugin));
            }
        }
    }

    public void RegisterPlugins(IServiceRegistry recorder)
    {
        // If the registry is not an IPluginHost2, an error is logged but reports are still
        // registered; only RegisterHost is skipped.
        var pluginPreparingRegister = recorder as IPluginHost2;
        if(pluginPreparingRegister == null)
            _logger.LogError("Ошибка! Интерфейс переданый для регистрации плагинов, не умеет их регистрировать. Плагины загружены не будут. (Регистратор сервисов неявно кастуется к регистратору плагинов, убедитесь что он реализует нужный интерфейс.)");

        foreach (var plugin in ProcessPlugins())
        {
            try
            {
                recorder.RegisterServicesOfPlugin<Gardalor.GUI.Reports.IPluginReport, Gardalor.GUI.Reports.IPluginReport>(plugin);
                if(pluginPreparingRegister != null)
                {
                    pluginPreparingRegister.RegisterHost(plugin);
                }
            }
            catch (System.Exception ex)
            {
                _logger.LogException(ex, string.Format("Произошла ошибка при попытке зарегистрировать плагины или отчеты из сборки плагинов {0}.", plugin));
            }
        }
    }

    public void RegisterRequestHandlers(IServiceBinder registry)
    {
        foreach (var plugin in ProcessPlugins())
        {
            try
            {
                registry.RegisterObject(plugin);
            }
            catch (System.Exception ex)
            {
                _logger.LogException(ex, string.Format("Произошла ошибка при попытке зарегистрировать обработчики запросов из плагина {0}.", plugin));
            }
        }
    }

    private IEnumerable<AssemblyReference> ProcessPlugins()
    {
        // Once set, the list is reused even if it is empty. If FindPlugins threw, the field stays
        // null and the next call searches again.
        if(_cachedPluginsList != null)
            return _cachedPluginsList;

        try
        {
            var finderResult = _pluginFinder.FindPlugins();
            _cachedPluginsList = finderResult.FoundPlugins;
            // Load errors are only logged, so the plugins that did load are still used.
            foreach (var exception in finderResult.LoadErrors.InnerExceptions)
                _logger.LogException(exception, "Ошибка регистрации плагина.");
        }
        catch (System.Exception ex)
        {
            // A failure of the finder itself is wrapped and propagated, unlike per-plugin errors,
            // which the loops swallow.
            throw new Gardalor.GardalorException("Неизвестная ошибка во время загрузки плагинов.", ex);
        }

        return _cachedPluginsList;
    }
}

/*
 * Reads the plugin list once through PluginFileLoader and passes each listed plugin assembly to
 * registries of modules, assembly plugins and request handlers. All three Register methods share
 * the list cached by GetCachedPlugins, so whichever of them runs first reads the file. A failure
 * for one assembly is logged and the loop moves on to the next one, so one bad plugin does not
 * stop the others.
 */
using System;
using System.Collections.Generic;

using Gardalor;
using Gardalor.Core;

internal sealed class PluginLoader {      

	/// <summary>
	/// Null until the first successful load, then returned unchanged by every later
	/// GetCachedPlugins call.
	/// </summary>
	private IEnumerable<PluginAssembly> _cachedPlugins;
	private readonly IMcLogger _logger;
	private readonly PluginFileLoader _pluginFileLoader;

	/// <summary>
	/// Passes the default ConnectionFlags value.
	/// </summary>
	public PluginLoader(IMcLogger logger, string fullPathToPlauginsList) : this(logger, fullPathToPlauginsList, default(ConnectionFlags)) {

	}

	public PluginLoader(IMcLogger logger, string fullPathToPlauginsList, ConnectionFlags connectionFlags) {
		if (logger == null) {
			throw new ArgumentNullException("logger");
		}
		if (fullPathToPlauginsList == null) {
			throw new ArgumentNullException("fullPathToPlauginsList");
		}

		_logger = logger;
		_pluginFileLoader = new PluginFileLoader(fullPathToPlauginsList, connectionFlags);
	}

	public void RegisterModules(IEntityRegistry register) {
		IEnumerable<PluginAssembly> cachedPlugins = GetCachedPlugins();
		foreach (PluginAssembly assembly in cachedPlugins) {
			try {
				register.ResolveComponent<IApplicationModule>(assembly);
			} catch (Exception ex) {
				_logger.LogException(ex, "Произошла ошибка при попытке зарегистрировать модули из плагина.");
			}
		}

	}

	public void RegisterAssemblyPlugins(IServiceRegistry service) {
		IEnumerable<PluginAssembly> cachedPlugins = GetCachedPlugins();
		// Only a ServiceRegistrar instance is accepted; any other IServiceRegistry, or null,
		// throws before any assembly is registered.
		ServiceRegistrar registration = service as ServiceRegistrar;
		if (registration == null) {
			throw new ServicesRegistrationException("Сущность переданная для регистрации плагинов, не подходит для этого. (Костыль для 2.2)");
		}
		foreach (PluginAssembly ccAssembly in cachedPlugins) {
			try {
				registration.RegisterAssemblyPlugins(ccAssembly);
			} catch (Exception ex) {
				_logger.LogException(ex, "Произошла ошибка при попытке зарегистрировать плагины из сборки.");
			}
		}
	}

	public void RegisterRequestHandlers(RequestHandlerRegisteringService register) {
		IEnumerable<PluginAssembly> cachedPlugins = GetCachedPlugins();
		foreach (PluginAssembly assembly in cachedPlugins) {
			try {
				register.RegisterService(assembly);
			} catch (Exception ex) {
				_logger.LogException(ex, "Произошла ошибка при попытке зарегистрировать обработчики запросов из плагина.");
			}
		}
	}

	/// <summary>
	/// Errors reported inside the load result are only logged, while a failure of the load itself
	/// is rethrown wrapped in GardalorException and leaves the cache empty, so the next call tries
	/// again.
	/// </summary>
	private IEnumerable<PluginAssembly> GetCachedPlugins() {
		if (_cachedPlugins != null) {
			return _cachedPlugins;
		}

		try {

			PluginLoadResult list = _pluginFileLoader.LoadPluginsFromFile();
			// The cache is set before the errors are logged, so later calls reuse this list even
			// when some entries failed.
			_cachedPlugins = list.Plugins;
			// Each inner exception of Errors is logged separately, and none of them stops the
			// load.
			foreach (Exception ex in list.Errors.InnerExceptions) {
				this._logger.LogException(ex, "Ошибка регистрации плагина.");
			}

		}
		catch (Exception ex) {

			throw new GardalorException("Неизвестная ошибка во время загрузки плагинов.", ex);
		}

		return _cachedPlugins;
	}
}

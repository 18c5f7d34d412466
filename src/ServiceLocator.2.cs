/*
 * Wraps an Autofac container in two phases. The constructor builds an empty container at once so
 * the resolver and handler resolver can hold it. Later registrations from the service registrar,
 * extension registrar and module loader collect in a second, shared ContainerBuilder. Build copies
 * them into that existing container with Update. Lookups then succeed only while the state
 * provider reports initialization, or under test. Assembly notifications from the two registrars
 * and the module loader are all re-raised through the single AssemblyLoaded event.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Gardalor;
using Gardalor.Core;
using Autofac;
using Autofac.Builder;


internal class ServiceLocator : IDisposable, IServiceLocator
    {
        private bool _rootModuleRegistered;  // Root модуль был зарегистрирован?
        private bool _isBuilt;  // Сервис-локатор построен?
        private readonly IMcLogger _logger;
        private readonly IContainer _container;
        private readonly ModuleLoader _moduleLoader;
        private readonly ServiceRegistrar _serviceRegistrar;
        private readonly ExtensionRegistrar _extensionRegistrar;
        private readonly ServiceResolver _serviceResolver;
        private readonly AutofacHandlerResolver _handlerResolver;
        private readonly ReportService _reportService;
        private readonly ApplicationStateProvider _stateProvider;
        private readonly ContainerBuilder _containerBuilder;

        public event Action<Assembly> AssemblyLoaded;

        public ServiceLocator(EnvironmentContext environmentContext, ApplicationStateProvider stateProvider)
        {
            if (environmentContext == null)
            {
                throw new ArgumentNullException("environmentContext");
            }
            if (stateProvider == null)
            {
                throw new ArgumentNullException("stateProvider");
            }

            _stateProvider = stateProvider;

            _logger = LogHost.ApplicationLogger;

            // The container is built empty first so the resolvers created below get the final
            // container object before anything is registered; Build later fills this same
            // instance.
            _containerBuilder = new ContainerBuilder();
            _container = _containerBuilder.Build(ContainerBuildOptions.None);

            // This fresh builder receives every registration made through the registrars, and none
            // of them can be resolved until Build runs.
            _containerBuilder = new ContainerBuilder();
            _serviceRegistrar = new ServiceRegistrar(_containerBuilder, _logger);
            _serviceRegistrar.AssemblyLoaded += OnAssemblyLoaded;
            _extensionRegistrar = new ExtensionRegistrar(_containerBuilder, _logger);
            _extensionRegistrar.AssemblyLoaded += OnAssemblyLoaded;
            _moduleLoader = new ModuleLoader(_serviceRegistrar, _extensionRegistrar,
                                                                      _logger, environmentContext);
            _moduleLoader.AssemblyRegistered += OnAssemblyLoaded;

            _serviceResolver = new ServiceResolver(_container, _logger);
            _handlerResolver = new AutofacHandlerResolver(_container);

            _reportService = new ReportService(_serviceResolver);
        }

        public void Dispose()
        {
            _serviceRegistrar.Dispose();
            _moduleLoader.Dispose();
            _extensionRegistrar.Dispose();
            _container.Dispose();
        }

        public void RegisterRootModule(Type rootModuleType, IMessageDisplay messageDisplay)
        {
            // The flag is set before the root module loads, so a second call is refused even when
            // the first failed inside RegisterModule.
            if (_rootModuleRegistered)
            {
                throw new ServicesRegistrationException("Попытка повторной регистрации корневого модуля.");
            }

            // The static type picks the service type, so the casts below register the handler
            // resolver as IExtensionHost and the report service as IReportProvider, not under
            // their classes; a null messageDisplay throws ArgumentNullException.
            _serviceRegistrar.RegisterInstance(messageDisplay);
            _serviceRegistrar.RegisterInstance((IExtensionHost)_handlerResolver);
            _serviceRegistrar.RegisterInstance((IReportProvider)_reportService);
            _serviceRegistrar.RegisterService<IPluginHost, PluginHost>();

            _rootModuleRegistered = true;

            _moduleLoader.RegisterModule(rootModuleType);
        }

        public void Build()
        {
            _logger.LogDebug("Построение сервис локатора");
            // Without this Update the resolvers see an empty container, and EnsureAccessible
            // rejects every lookup.
            _containerBuilder.Update(_container);
            _isBuilt = true;
        }

        public IEnumerable<IPlugin> GetPlugins()
        {
            EnsureAccessible();
            return _serviceResolver.GetServices<IPlugin>(typeof(IPlugin));
        }

        /// <summary>
        /// Copying the delegate to a local first means a subscriber removed after the null check
        /// cannot leave a null to invoke.
        /// </summary>
        private void OnAssemblyLoaded(Assembly assembly)
        {
            var newlyRegisteredAssemblyCallback = AssemblyLoaded;
            if (newlyRegisteredAssemblyCallback != null)
            {
                newlyRegisteredAssemblyCallback(assembly);
            }
        }

        #region IServiceLocator

        IEnumerable<T> IServiceLocator.GetServices<T>()
        {
            EnsureAccessible();
            return _serviceResolver.GetServices<T>();
        }

        T IServiceLocator.GetService<T>()
        {
            EnsureAccessible();
            return _serviceResolver.GetService<T>();
        }

        #endregion

        private void EnsureAccessible()
        {
            // The state check runs first, so outside initialization lookups fail even after Build,
            // and during initialization they still fail until Build has run.
            if (!_stateProvider.IsInitializing && !AppEnvironment.IsUnderTest)
            {
                throw new ServiceResolveException("Любое обращение к Сервис Локатору доступно только на этапе сборки приложения.");
            }
            if (!_isBuilt)
            {
                throw new ServiceResolveException("Сервис локатор не был собран.");
            }
        }
    }

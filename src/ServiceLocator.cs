/*
 * Wraps an Autofac container behind IServiceLocator and IServiceResolver. The constructor builds
 * an empty container at once and wires registrars and resolvers to it, while registrations collect
 * in a separate ContainerBuilder. RegisterModule and RegisterServices feed that builder,
 * BuildLocator copies it into the container with Update, and only after that do the resolve
 * methods work. Resolution is also gated by the shared IAppStateProvider, which must report the
 * build stage unless running in a test host. Assembly events from the four registrars are relayed
 * through AssemblyLoaded.
 */
using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.CloudProviding;
using Gardalor.Core;
using Autofac;
using System.Reflection;
using Autofac.Builder;

internal class ServiceLocator : IDisposable, IServiceLocator, IServiceResolver
{
    bool _rootModuleRegistered = false;
    bool _isBuilt = false;

    readonly IMcLogger _logger;
    readonly IContainer _container;
    readonly ModuleRegistrar2 _moduleRegistrar;
    readonly ServiceRegistrar _serviceRegistrar;
    readonly HandlerRegistrar _handlerRegistrar;
    readonly ServiceLocator2 _resolver;
    readonly LifetimeScopeResolver _lifetimeScopeResolver;
    readonly RestResolversRegistry _restResolversRegistry;
    readonly ReportService _reportService;
    readonly IAppStateProvider _stateProvider;
    readonly ContainerBuilder _containerBuilder;
    readonly IDependencyContainer _controllerRegistrar;
    readonly IScopeFactory _scopeFactory;
    readonly IFieldDependenciesInjector _fieldInjector;
    readonly PluginLicenseControllersStorage _pluginLicenseControllersStorage;

    public event Action<Assembly> AssemblyLoaded;

    /// <summary>
    /// Opens users' directories for directory sign-in (AuthorizedUserFinder).
    /// </summary>
    public static UserDirectoryConnector UserDirectories { get; } = new UserDirectoryConnector();

    public ServiceLocator(IEnvironment environment, IAppStateProvider stateProvider)
    {
        if (environment == null)
        {
            throw new ArgumentNullException("environmentContext");
        }

        if (stateProvider == null)
        {
            throw new ArgumentNullException("stateProvider");
        }

        _stateProvider = stateProvider;
        _logger = LogHost.AppConstructLogger;
        _containerBuilder = new ContainerBuilder();
        // The container is built from an empty builder so the resolver objects below can hold it
        // now. A ContainerBuilder can be built only once, so a new builder collects the later
        // registrations.
        _container = _containerBuilder.Build(ContainerBuildOptions.None);
        _containerBuilder = new ContainerBuilder();

        _serviceRegistrar = new ServiceRegistrar(_containerBuilder, _logger);
        _serviceRegistrar.AssemblyRegistered += OnAssemblyLoaded;

        _handlerRegistrar = new HandlerRegistrar(_containerBuilder, _logger);
        _handlerRegistrar.ExecuteExternals += OnAssemblyLoaded;

        // The field holds this registrar as IDependencyContainer, so the local variable is what
        // subscribes to the concrete ControllersRegistered event.
        var controllerRegistrar = new ControllerRegistrar(_containerBuilder, _logger);
        controllerRegistrar.ControllersRegistered += OnAssemblyLoaded;
        _controllerRegistrar = controllerRegistrar;

        _restResolversRegistry = new RestResolversRegistry(_container);
        _pluginLicenseControllersStorage = new PluginLicenseControllersStorage();

        _moduleRegistrar = new ModuleRegistrar2(
            _serviceRegistrar,
            _handlerRegistrar,
            _controllerRegistrar,
            _logger,
            environment,
            _restResolversRegistry);

        _moduleRegistrar.AssemblyRegistered += OnAssemblyLoaded;

        _resolver = new ServiceLocator2(_container, _logger);
        _lifetimeScopeResolver = new LifetimeScopeResolver(_container);
        _scopeFactory = new AutofacServiceResolver(_container);
        _reportService = new ReportService(_resolver);
        _fieldInjector = new AutofacFieldInjector(_container);
    }

    public void Dispose()
    {
        // The registrars and the scope factory are disposed before the container they were built
        // around.
        _serviceRegistrar.Dispose();
        _moduleRegistrar.Dispose();
        _handlerRegistrar.Dispose();
        _controllerRegistrar.Dispose();
        _scopeFactory.Dispose();
        _container.Dispose();
    }

    public void RegisterModule(Type rootModuleType, IMessageWriter messageWriter)
    {
        if (_rootModuleRegistered)
        {
            throw new ServicesRegistrationException("Attempt to recoup the root module.");
        }

        // The locator's own helpers join the builder here, among them the scope resolver as
        // IClientSession and the REST registry under two interfaces. They reach the container only
        // at BuildLocator.
        _serviceRegistrar.RegisterInstance(messageWriter);
        _serviceRegistrar.RegisterInstance<IClientSession>(_lifetimeScopeResolver);
        _serviceRegistrar.RegisterInstance<IScopeFactory>(_scopeFactory);
        _serviceRegistrar.RegisterInstance<IReportProvider>(_reportService);
        _serviceRegistrar.RegisterInstance<IRestResolverProvider>(_restResolversRegistry);
        _serviceRegistrar.RegisterInstance<IRestResolverRegistry>(_restResolversRegistry);
        _serviceRegistrar.RegisterInstance(_fieldInjector);
        _serviceRegistrar.RegisterInstance<IPluginLicenseRegistry>(_pluginLicenseControllersStorage);

        _serviceRegistrar.RegisterService<IExternalBinaryFramesProvider, BinaryFrameCache>();
        _serviceRegistrar.RegisterService<IPluginHost, PluginHost>();

        // The flag is set before the module is registered, so a second call is refused even if
        // module registration throws.
        _rootModuleRegistered = true;
        _moduleRegistrar.RegisterModule(rootModuleType);
    }

    public void BuildLocator()
    {
        _logger.LogDebug("Building a locator service");
        // Update applies every builder registration to the already-built container that the
        // constructor's resolvers share. Registrations made after this call stay in the builder
        // and cannot be resolved.
        _containerBuilder.Update(_container);
        _isBuilt = true;
    }

    public IEnumerable<IPlugin> GetPlugins()
    {
        EnsureAccessible();
        return _resolver.ResolveAllServices<IPlugin>(typeof (IPlugin));
    }

    public void RegisterServices(Dictionary<Type, IService> services)
    {
        // Each instance is registered under its dictionary key type. Like every registration, it
        // takes effect only if made before BuildLocator.
        foreach (var item in services)
        {
            _serviceRegistrar.RegisterInstance(item.Key, item.Value);
        }
    }

    void OnAssemblyLoaded(Assembly assembly)
    {
        // The null-conditional call skips raising the event when nothing subscribes.
        AssemblyLoaded?.Invoke(assembly);
    }

    IEnumerable<T> IServiceLocator.GetServices<T>()
    {
        EnsureAccessible();
        return _resolver.GetServices<T>();
    }

    T IServiceLocator.GetService<T>()
    {
        EnsureAccessible();
        return _resolver.GetService<T>();
    }

    T IServiceResolver.ResolveService<T>(Type serviceType)
    {
        EnsureAccessible();
        return _resolver.ResolveService<T>(serviceType);
    }

    IEnumerable<T> IServiceResolver.ResolveAllServices<T>(Type serviceType)
    {
        EnsureAccessible();
        return _resolver.ResolveAllServices<T>(serviceType);
    }

    void EnsureAccessible()
    {
        // Example: a call made in the Register stage outside a test host throws the stage error.
        // In a test host the stage check is skipped, but an unbuilt locator still throws the
        // second error.
        if (!_stateProvider.IsBuildStage() && !AppEnvironment.IsTestHost)
        {
            throw new ServiceResolveException("Any access to the service to the locator is available only at the application assembly stage.");
        }

        if (!_isBuilt)
        {
            throw new ServiceResolveException("The locator service was not assembled.");
        }
    }
}

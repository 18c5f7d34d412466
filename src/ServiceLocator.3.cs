using System.Collections.Generic;

using Autofac;

using Gardalor;
using Gardalor.Core;
using System;

/// <summary>
/// Гарантирует функциональность сервис локатора через Autofac.
/// </summary>
internal class ServiceLocator : IDisposable, IServiceLocator
{
    /// <summary>
    /// Показывает что выполнен вызов <see cref="SetRootModule(Type, IMessageLogger)"/>.
    /// </summary>
    private bool _isSetRootModuleCalled = false;
    /// <summary>
    /// Показывает что выполнен вызов <see cref="BuildLocator"/>.
    /// </summary>
    private bool _isBuildCalled = false;
    /// <summary>
    /// Логгер.
    /// </summary>
    private readonly IMcLogger _logger;
    /// <summary>
    /// Контейнер.
    /// </summary>
    private readonly IContainer _container;
    /// <summary>
    /// Исполнитель модулей.
    /// </summary>
    private readonly ModuleRegistrar _moduleExecutor;
    /// <summary>
    /// Регистратор.
    /// </summary>
    private readonly ServiceRegistrar _registration;
    /// <summary>
    /// Регистратор плагинов.
    /// </summary>
    private readonly PluginRegistrar _pluginRegistrar;
    /// <summary>
    /// Провайдер службы сервис локаторов.
    /// </summary>
    private readonly ServiceResolver _servicesServiceLocatorProvider;
    /// <summary>
    /// Адаптер сервис локатора.
    /// </summary>
    private readonly ServiceLocatorAdapter _serviceLocatorAdapter;
    /// <summary>
    /// Провайдер службы состояний приложения.
    /// </summary>
    private readonly IAppStateProvider _appStateProvider;
    /// <summary>
    /// Билдер Autofac.
    /// </summary>
    private readonly ContainerBuilder _containerBuilder;

    /// <summary>
    /// Событие регистрации сборки.
    /// </summary>
    public event Action<System.Reflection.Assembly> AssemblyRegistered;

    /// <summary>
    /// Initializes a new instance of the <see cref="ServiceLocator"/> class.
    /// </summary>
    /// <param name="environmentContext">Контекст запуска программы.</param>
    public ServiceLocator(EnvironmentContext environmentContext, IAppStateProvider stateProvider)
    {
        if (environmentContext == null)
        {
            throw new ArgumentNullException(nameof(environmentContext));
        }

        if (stateProvider == null)
        {
            throw new ArgumentNullException(nameof(stateProvider));
        }

        _appStateProvider = stateProvider;
        _logger = LogHost.AppConstructLogger;
        _containerBuilder = new ContainerBuilder();
        // This empty container is built first so that the resolver and adapter below can hold a
        // reference to it. Registrations are applied to the same instance later by BuildLocator.
        _container = _containerBuilder.Build();

        // A fresh builder is needed because a ContainerBuilder can be built only once. All later
        // registrations go into this second builder.
        _containerBuilder = new ContainerBuilder();

        _registration = new ServiceRegistrar(_containerBuilder, _logger);
        _registration.AssemblyRegistered += _registration_AssemblyRegistered;
        _pluginRegistrar = new PluginRegistrar(_containerBuilder, _logger);
        _pluginRegistrar.AssemblyRegistered += _registration_AssemblyRegistered;
        _moduleExecutor = new ModuleRegistrar(_registration, _pluginRegistrar, _logger, environmentContext);
        _moduleExecutor.AssemblyRegistered += _registration_AssemblyRegistered;
        _servicesServiceLocatorProvider = new ServiceResolver(_container, _logger);
        _serviceLocatorAdapter = new ServiceLocatorAdapter(_container);
    }

    /// <summary>
    /// Освобождает ресурсы.
    /// </summary>
    public void Dispose()
    {
        _registration.Dispose();
        _moduleExecutor.Dispose();
        _pluginRegistrar.Dispose();
        _container.Dispose();
    }

    /// <inheritdoc />
    public void SetRootModule(Type rootModuleType, IMessageLogger rootModuleImplementation)
    {
        if (_isSetRootModuleCalled)
        {
            throw new ServicesRegistrationException("Попытка повторной регистрации корневого модуля.");
        }

        // Both instances are registered before the root module runs, so services registered by
        // that module can depend on IMessageLogger and IRequestHandlerFactory.
        _registration.RegisterInstance<IMessageLogger>(rootModuleImplementation);
        _registration.RegisterInstance<IRequestHandlerFactory>(_serviceLocatorAdapter);

        // The flag is set before the root module executes. A failure inside the module still
        // blocks a second call.
        _isSetRootModuleCalled = true;

        _moduleExecutor.ExecuteRootModule(rootModuleType);
    }

    /// <inheritdoc />
    public void BuildLocator()
    {
        _logger.LogDebug("Построение сервис локатора");
        // Copies everything registered so far into the existing container. Registrations made
        // after this call are not visible until Update runs again.
        _containerBuilder.Update(_container);
        _isBuildCalled = true;
    }

    /// <inheritdoc />
    public IEnumerable<IPlugin> GetPlugins()
    {
        ThrowIfCallingMethodsCanBeIncorrect();
        return _servicesServiceLocatorProvider.GetPlugins();
    }

    /// <inheritdoc />
    IEnumerable<TServiceType> IServiceLocator.GetAllServices2<TServiceType>()
    {
        ThrowIfCallingMethodsCanBeIncorrect();
        return _servicesServiceLocatorProvider.GetAllServices<TServiceType>();
    }

    /// <inheritdoc />
    TServiceType IServiceLocator.GetService2<TServiceType>()
    {
        ThrowIfCallingMethodsCanBeIncorrect();
        return _servicesServiceLocatorProvider.GetService<TServiceType>();
    }

    private void _registration_AssemblyRegistered(System.Reflection.Assembly assembly)
    {
        AssemblyRegistered?.Invoke(assembly);
    }

    /// <summary>
    /// Метод вызывает исключение, если вызов методов, которые вызывает пользователь, любых
    /// методов слишком рано.
    /// </summary>
    private void ThrowIfCallingMethodsCanBeIncorrect()
    {
        // Lookups are allowed only in the Run state and only after BuildLocator. The state check
        // comes first, so in an earlier stage this error is reported even when the container is
        // built.
        if (!_appStateProvider.IsAppRunning)
        {
            throw new ServiceResolveException("Любое обращение к Сервис Локатору доступно только "
                                              + "на этапе сборки приложения.");
        }

        if (!_isBuildCalled)
        {
            throw new ServiceResolveException("Сервис локатор не был собран.");
        }
    }


}

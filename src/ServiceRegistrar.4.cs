/*
 * Adds service and plugin registrations to an Autofac ContainerBuilder supplied by the caller.
 * Nothing here builds or resolves a container, so the registrations only take effect once the
 * owner builds or updates a container from that builder. The public generic methods check their
 * input and work out the service type. They then pass each concrete type or instance to one of
 * three private methods. Each of these registers the concrete class as a singleton under its own
 * type and adds a forwarding registration under the interface. The assembly-wide methods scan a
 * PluginAssembly, register every concrete match and then raise AssemblyRegistered once for that
 * assembly.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autofac;
using Autofac.Builder;

using Gardalor;
using Gardalor.Core;

/// <summary>
/// Осуществляет работу с реестром сервисов и плагинов.
/// </summary>
internal class ServiceRegistrar : IDisposable, IServiceRegistry
{
    /// <summary>
    /// Builder контейнера Autofac.
    /// </summary>
    private readonly ContainerBuilder _containerBuilder;
    /// <summary>
    /// Логгер.
    /// </summary>
    private readonly IMcLogger _logger;

    /// <summary>
    /// Событие регистрации сборки.
    /// </summary>
    public event Action<System.Reflection.Assembly> AssemblyRegistered;
    /// <summary>
    /// Инициализирует экземпляр класса <see cref="ServiceRegistrar"/>.
    /// </summary>
    /// <param name="containerBuilder">Autofac builder.</param>
    /// <param name="logger">Логгер.</param>
    public ServiceRegistrar(ContainerBuilder containerBuilder, IMcLogger logger)
    {
        // The builder is shared, not owned: every registration made here lands in the caller's
        // builder alongside anything else it registers.
        if (containerBuilder == null)
        {
            throw new ArgumentNullException("containerBuilder");
        }

        if (logger == null)
        {
            throw new ArgumentNullException("logger");
        }

        _containerBuilder = containerBuilder;
        _logger = logger;
    }

    /// <summary>
    /// Освобождает экземпляр класса <see cref="ServiceRegistrar"/>.
    /// </summary>
    public void Dispose()
    {
        // Clearing the event detaches all subscribers; the builder and any registrations already
        // made are left as they are.
        AssemblyRegistered = null;
    }

    /// <inheritdoc />
    public void RegisterServiceType<TService, TImplementation>() where TService : IService 
        where TImplementation : TService
    {
        RegisterServiceType(typeof(TService), typeof(TImplementation));
    }

    /// <inheritdoc />
    public void RegisterInstance<TService>(TService implementationInstance) where TService : IService
    {
        // The generic constraint does not exclude null for reference types, so this check is
        // needed before GetType is called on the instance.
        if (implementationInstance == null)
        {
            throw new ArgumentNullException("implementationInstance");
        }

        // If the generic argument differs from the runtime type, that argument is used directly as
        // the service type. For example, RegisterInstance<IMessageLogger>(logger), where logger is
        // a concrete class, registers under IMessageLogger. Only when TService is the concrete
        // class itself does the interface search run.
        Type serviceType = GetImplementingInterface(implementationInstance);
        if (serviceType == null)
        {
            throw new ServicesRegistrationException(
                "Переданный в качестве реализации сервиса экземпляр, не реализует IService");
        }

        RegisterInstance(serviceType, implementationInstance);
    }

    /// <inheritdoc />
    public void RegisterWithAlias<TService, TImplementation>(PluginAssembly gardalorAssembly)
        where TService : IService where TImplementation : TService
    {
        if (gardalorAssembly == null)
        {
            throw new ArgumentNullException("gardalorAssembly");
        }

        Type serviceType = typeof(TService);

        _logger.LogDebug(
            string.Format("Начало регистрации сервисов {0} из сборки {1}", serviceType.Name, gardalorAssembly.Name));

        // Abstract types and interfaces are dropped here, so RegisterServiceType's own
        // abstract/interface check does not throw for anything found in the assembly.
        IEnumerable<Type> implementationTypes =
            gardalorAssembly.GetTypes<TImplementation>().Where(type => !type.IsAbstract && !type.IsInterface);
        foreach (Type implementationType in implementationTypes)
        {
            RegisterServiceType(serviceType, implementationType);
        }

        // Raised once per assembly, even if no matching type was found.
        AssemblyRegistered?.Invoke(gardalorAssembly.LoadedAssembly);

        _logger.LogDebug(string.Format("Конец регистрации сборки {0}", gardalorAssembly.Name));
    }

    /// <summary>
    /// Регистрирует в Autofac плагины.
    /// </summary>
    /// <param name="assembly">Сборка.</param>
    internal void RegisterAssemblyPlugins(PluginAssembly assembly)
    {
        if (assembly == null)
        {
            throw new ArgumentNullException("assembly");
        }

        _logger.LogDebug(string.Format("Начало регистрации плагинов из сборки {0}", assembly.Name));

        // As with services, only concrete plugin types go on to RegisterPlugin.
        IEnumerable<Type> pluginTypes = assembly.GetTypes<IPlugin>().Where(type => !type.IsAbstract
                                                                                   && !type.IsInterface);
        foreach (Type pluginType in pluginTypes)
        {
            RegisterPlugin(pluginType);
        }

        AssemblyRegistered?.Invoke(assembly.LoadedAssembly);

        _logger.LogDebug(string.Format("Конец регистрации плагинов из сборки {0}", assembly.Name));
    }

    /// <summary>
    /// Регистрирует экземпляр экземпляр класса.
    /// </summary>
    /// <param name="service">Интерфейс нового сервиса.</param>
    /// <param name="implementationInstance">Реализация нового сервиса.</param>
    private void RegisterInstance(Type service, IService implementationInstance)
    {
        if (implementationInstance == null)
        {
            throw new ArgumentNullException("implementationInstance");
        }

        // The instance's runtime type, not the declared service type, becomes the singleton's own
        // registration.
        Type implementation = implementationInstance.GetType();

        _logger.LogDebug(
            string.Format("Регистрируется реализация интерфейса {0}:", service.FullName)
            + string.Format(" {0}. Сборка {1}.", implementation.FullName,
                System.Reflection.Assembly.GetAssembly(implementation).FullName));

        // This guard matters when the public path passed a TService that the instance only
        // satisfies through the generic constraint.
        if (!service.IsAssignableFrom(implementation))
        {
            throw new ServicesRegistrationException(
                string.Format(
                    "Объект {0} не реализует заявленный интерфейс {1}.", 
                    implementation.FullName, 
                    service.FullName));
        }

        // Регистрация сервиса в качестве его собственного типа. Для возможности
        // разрешения зависимостей по типу реализации или ее интерфейса
        _containerBuilder.RegisterInstance(implementationInstance)
          .As(implementation)
          .SingleInstance();

        // The interface registration is a delegate that resolves the concrete type. Lookups by
        // interface and by class therefore return the same single instance. When the service type
        // equals the concrete class, no alias is added.
        if (implementation != service)
        {
            // Регистрация сервиса в качестве типа его интерфейса. Он может разрешаться
            // по интерфейсу или типу реализации
            _containerBuilder.Register(componentContext => componentContext.Resolve(implementation))
              .As(service);
        }
    }

    /// <summary>
    /// Регистрирует реализацию сервиса.
    /// </summary>
    /// <param name="service">Интерфейс нового сервиса.</param>
    /// <param name="implementationType">Тип новых реализаций.</param>
    private void RegisterServiceType(Type service, Type implementationType)
    {
        // This check runs before any logging or registration, so a type without IService leaves
        // nothing in the builder.
        if (!typeof(IService).IsAssignableFrom(implementationType))
        {
            throw new ServicesRegistrationException(
                string.Format("Тип {0} не реализует интерфейс {1}.", implementationType.FullName, nameof(IService)));
        }

        if (implementationType.IsAbstract || implementationType.IsInterface)
        {
            throw new ServicesRegistrationException(
                string.Format("Реализация сервиса {0} не может быть интерфейсом или абстрактным классом.",
                    implementationType.FullName));
        }

        _logger.LogDebug(
            string.Format("Регистрируется реализация интерфейса {0}:", service.FullName)
            + string.Format(" {0}. Сборка {1}.", implementationType.FullName,
                System.Reflection.Assembly.GetAssembly(implementationType).FullName));

        if (!service.IsAssignableFrom(implementationType))
        {
            throw new ServicesRegistrationException(
                string.Format(
                    "Объект {0} не реализует заявленный интерфейс {1}.",
                    implementationType.FullName,
                    service.FullName));
        }

        // GetConstructors returns only public instance constructors. A type with only private,
        // internal or static constructors is rejected here, not later when it is resolved.
        if (implementationType.GetConstructors().Length < 1)
        {
            throw new ServicesRegistrationException(
                string.Format(
                    "Попытка зарегистрировать реализацию {0}, которая не имеет публичных конструкторов.",
                    implementationType.FullName));
        }

        // Регистрация сервиса в качестве его собственного типа. Для возможности
        // разрешения зависимостей по типу реализации или ее интерфейса
        _containerBuilder.RegisterType(implementationType)
          .AsSelf()
          .SingleInstance();

        // Same forwarding as for instances. The concrete registration is SingleInstance, so both
        // lookups share one object, even though the delegate registration itself has the default
        // lifetime.
        if (implementationType != service)
        {
            // Регистрация сервиса в качестве типа его интерфейса. Он может разрешаться
            // по интерфейсу или типу реализации
            _containerBuilder.Register(componentContext => componentContext.Resolve(implementationType))
              .As(service);
        }
    }
     
    /// <summary>
    /// Регистрирует плагин.
    /// </summary>
    /// <param name="pluginType">Тип плагина.</param>
    private void RegisterPlugin(Type pluginType)
    {
        if (!typeof(IPlugin).IsAssignableFrom(pluginType))
        {
            throw new ServicesRegistrationException(
                string.Format("Тип {0} не реализует интерфейс {1}.", pluginType.FullName, nameof(IPlugin)));
        }

        if (pluginType.IsAbstract || pluginType.IsInterface)
        {
            throw new ServicesRegistrationException(
                string.Format("Плагин {0} не может быть интерфейсом или абстрактным классом.",
                    pluginType.FullName));
        }

        _logger.LogDebug(
            string.Format("Регистрируется плагин {0}:", pluginType.FullName)
            + string.Format(" Сборка {0}.",
                System.Reflection.Assembly.GetAssembly(pluginType).FullName));

        // Processes the Windows Forms messages already queued before this plugin's registration
        // continues.
        System.Windows.Forms.Application.DoEvents();

        if (pluginType.GetConstructors().Length < 1)
        {
            throw new ServicesRegistrationException(
                string.Format(
                    "Попытка зарегистрировать плагин {0}, который не имеет публичных конструкторов.",
                    pluginType.FullName));
        }

        // Регистрация сервиса в качестве его собственного типа. Для возможности
        // разрешения зависимостей по типу реализации или ее интерфейса
        _containerBuilder.RegisterType(pluginType)
          .AsSelf()
          .SingleInstance();

        // Every plugin is forwarded under IPlugin, so resolving all IPlugin registrations returns
        // one shared singleton of each plugin type.
        _containerBuilder.Register(componentContext => componentContext.Resolve(pluginType))
                  .As(typeof(IPlugin));
    }

    /// <summary>
    /// Получает интерфейс, который реализует экземпляр сервиса.
    /// </summary>
    /// <typeparam name="TService">Тип сервиса.</typeparam>
    /// <param name="serviceInstance">Экземпляр сервиса.</param>
    /// <returns>Тип интерфейса.</returns>
    private Type GetImplementingInterface<TService>(TService serviceInstance) where TService : IService =>
        typeof(TService) != serviceInstance.GetType()
            ? typeof(TService)
            : GetImplementingInterface(serviceInstance.GetType());

    /// <summary>
    /// Получает интерфейс, который реализует экземпляр сервиса.
    /// </summary>
    /// <param name="serviceType">Тип сервиса.</param>
    /// <returns>Тип интерфейса.</returns>
    private Type GetImplementingInterface(Type serviceType)
    {
        // Only the most-derived interfaces are kept. For class Foo : IFooService, where
        // IFooService : IService, GetInterfaces returns {IFooService, IService}. IService is
        // inherited by IFooService, so only {IFooService} remains.
        IEnumerable<Type> interfaces =
            serviceType.GetInterfaces().Where(type => !serviceType.GetInterfaces().Any(innerType => innerType.GetInterfaces().Contains(type)));
        // IService survives the filter only when it is implemented directly rather than through
        // another interface. In that case the class itself is the service type, and
        // RegisterInstance adds no interface alias.
        if (interfaces.Contains(typeof(IService)))
        {
            return serviceType;
        }

        // In the Foo example, IFooService is the first remaining interface whose own interfaces
        // include IService, so it is returned. If several qualify, the first in GetInterfaces
        // order wins.
        Type interfaceType = interfaces.FirstOrDefault(candidate => candidate.GetInterfaces().Contains(typeof(IService)));
        if (interfaceType != null)
        {
            return interfaceType;
        }

        // When no remaining interface leads to IService, the search repeats on the base class.
        return GetImplementingInterface(serviceType.BaseType);
    }
}

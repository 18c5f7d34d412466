/*
 * Registers services and plugins into an Autofac ContainerBuilder, checking each type first and
 * choosing its lifetime from a ServiceRegModeAttribute. Generic, instance and assembly-scanning
 * entry points all feed two paths: Register for services, RegisterPlugin for plugins. Each
 * concrete type is registered as itself with a lifetime, and the service or plugin interface is
 * then mapped to it by a delegate that resolves that concrete type. After scanning an assembly,
 * the class raises AssemblyRegistered with the loaded assembly. Everything goes into the builder,
 * so these calls must come before the container is built.
 */
using System.Linq;
using Autofac;
using System;
using System.Collections.Generic;
using System.Reflection;
using Gardalor;
using Gardalor.Core;

internal class ServiceRegistrar : IDisposable, IServiceContainer, IPluginRegistry
{
    private readonly ContainerBuilder _containerBuilder;
    private readonly IMcLogger _logger;

    /// <summary>
    /// Raised once per assembly scan, after all of its types are registered, even when no type
    /// matched.
    /// </summary>
    public event Action<Assembly> AssemblyRegistered;

    public ServiceRegistrar(ContainerBuilder containerBuilder, IMcLogger logger)
    {
        if (containerBuilder == null)
        {
            throw new ArgumentNullException(nameof(containerBuilder));
        }

        if (logger == null)
        {
            throw new ArgumentNullException(nameof(logger));
        }

        _containerBuilder = containerBuilder;
        _logger = logger;
    }

    /// <summary>
    /// Dropping all subscribers stops later scans from calling handlers that were attached before
    /// disposal.
    /// </summary>
    public void Dispose()
    {
        AssemblyRegistered = null;
    }

    public void RegisterService<TService, TImplementation>() where TService : IService where TImplementation : TService
    {
        Register(typeof(TService), typeof(TImplementation));
    }
    /// <summary>
    /// The service type is worked out by GetServiceType, so the generic argument used at the call
    /// site decides the key the instance is registered under.
    /// </summary>
    public void RegisterInstance<TService>(TService implementationInstance) where TService : IService
    {
        if (implementationInstance == null)
        {
            throw new ArgumentNullException(nameof(implementationInstance));
        }

        Type serviceType = GetServiceType(implementationInstance);
        if (serviceType == null)
        {
            throw new ServicesRegistrationException(
                "Powered as an instance service, does not implement iService");
        }

        RegisterInstance(serviceType, implementationInstance);
    }

    public void RegisterImplementation<TService, TImplementation>() where TService : IService where TImplementation : TService
    {
        Register(typeof(TService), typeof(TImplementation));
    }

    /// <summary>
    /// Every concrete type in the assembly that matches TImplementation is registered under
    /// TService. With Autofac, resolving a single TService returns the last of these registrations.
    /// </summary>
    public void RegisterFactory<TService, TImplementation>(IGardalorAssembly gardalorAssembly)
        where TService : IService
        where TImplementation : TService
    {
        if (gardalorAssembly == null)
        {
            throw new ArgumentNullException(nameof(gardalorAssembly));
        }

        var serviceType = typeof(TService);

        _logger.LogDebug("Home Registration Services " + serviceType.Name + " From the assembly " + gardalorAssembly.Name);

        // Abstract types and interfaces are filtered out here because Register would throw on
        // them.
        foreach (Type implementationType in gardalorAssembly.GetTypesMatching<TImplementation>().Where(type => !type.IsAbstract && !type.IsInterface))
        {
            Register(serviceType, implementationType);
        }
        AssemblyRegistered?.Invoke(gardalorAssembly.LoadedAssembly);


        _logger.LogDebug("End of the registration of the assembly " + gardalorAssembly.Name);
    }

    /// <summary>
    /// The instance is always kept as a single shared object. It is rejected only when the service
    /// type's attribute asks for a new instance on every resolve.
    /// </summary>
    public void RegisterInstance(Type serviceType, IService implementationInstance)
    {
        if (implementationInstance == null)
        {
            throw new ArgumentNullException(nameof(implementationInstance));
        }

        Type implementationType = implementationInstance.GetType();

        _logger.LogDebug("A copy of the service implementation is registered. " +
                                     serviceType.FullName + ": " + implementationType.FullName + ".Assembly " +
                                     implementationType.Assembly.FullName + ".");

        if (!serviceType.IsAssignableFrom(implementationType))
        {
            throw new ServicesRegistrationException("An object " + implementationType.FullName +
                                                          " does not implement the claimed interface " + serviceType.FullName +
                                                          ".");
        }

        // Only the service type's attribute is checked here. Unlike GetRegMode, an attribute on
        // the implementation type has no effect on this check.
        ServiceRegModeAttribute regModeAttribute = serviceType.GetCustomAttributes<ServiceRegModeAttribute>().FirstOrDefault();

        if (regModeAttribute != null && regModeAttribute.RegMode == ServiceRegModeAttribute.Mode.InstancePerResolve)
        {
            throw new ServicesRegistrationException("service " + serviceType.Name +
                                                          " marked by the attribute to return a new instance to the request, For such a service, you can not register a specific instance of the implementation.Use registration as Singleton.");
        }

        // Registering the instance under its concrete type gives the service mapping below
        // something to resolve.
        _containerBuilder.RegisterInstance(implementationInstance).As(implementationType).SingleInstance();

        // When the service type is the concrete type itself, a second mapping would only duplicate
        // the registration above.
        if (implementationType != serviceType)
        {
            _containerBuilder.Register(context => context.Resolve(implementationType)).As(serviceType).SingleInstance();
        }
    }

    /// <summary>
    /// The checks run in a fixed order: it must implement IService, be concrete, match the service
    /// type and have a public constructor. The first check that fails throws, and nothing is added
    /// to the builder.
    /// </summary>
    private void Register(Type serviceType, Type implementationType)
    {
        if (!typeof(IService).IsAssignableFrom(implementationType))
        {
            throw new ServicesRegistrationException("Type " + implementationType.FullName +
                                                          " Does not implement the interface IService.");
        }

        if (implementationType.IsAbstract || implementationType.IsInterface)
        {
            throw new ServicesRegistrationException("Implementation of service " +
                                                          implementationType.FullName +
                                                          " Can't be an interface or abstract class.");
        }

        // GetRegModeName is called while building the log message, so a mode outside the three
        // known values throws there, before the switch below runs.
        ServiceRegModeAttribute.Mode mode = GetRegMode(serviceType, implementationType);

        _logger.LogDebug("The implementation of the interface is recorded " + serviceType.FullName + ": " +
                                     implementationType.FullName + ".Registration mode: " +
                                     GetRegModeName(mode) + ".Assembly " +
                                     implementationType.Assembly.FullName + ".");

        if (!serviceType.IsAssignableFrom(implementationType))
        {
            throw new ServicesRegistrationException("An object " + implementationType.FullName +
                                                          " does not implement the claimed interface " + serviceType.FullName +
                                                          ".");
        }

        // GetConstructors returns only public instance constructors, and Autofac needs one of them
        // to create the type.
        if (implementationType.GetConstructors().Length < 1)
        {
            throw new ServicesRegistrationException("Attempt to register implementation " +
                                                          implementationType.FullName +
                                                          "which does not have public constructors.");
        }

        // The service mapping resolves the concrete type, so under Singleton, resolving the
        // service or the concrete type gives the same object. Under the other modes, each resolve
        // of the service creates its own object.
        bool registerAsService = implementationType != serviceType;

        // The delegate registration for the service uses the same lifetime as the concrete
        // registration, so the service does not hold on to its object longer or shorter than the
        // concrete type does.
        switch (mode)
        {
            case ServiceRegModeAttribute.Mode.Singleton:
                _containerBuilder.RegisterType(implementationType).AsSelf().SingleInstance();

                if (registerAsService)
                {
                    _containerBuilder.Register(context => context.Resolve(implementationType)).As(serviceType)
                        .SingleInstance();
                }

                break;

            case ServiceRegModeAttribute.Mode.InstancePerResolve:
                _containerBuilder.RegisterType(implementationType).AsSelf()
                    .InstancePerDependency();

                if (registerAsService)
                {
                    _containerBuilder.Register(context => context.Resolve(implementationType)).As(serviceType)
                        .InstancePerDependency();
                }

                break;

            case ServiceRegModeAttribute.Mode.InstancePerLifetimeScope:
                _containerBuilder.RegisterType(implementationType).AsSelf()
                    .InstancePerLifetimeScope();

                if (registerAsService)
                {
                    _containerBuilder.Register(context => context.Resolve(implementationType)).As(serviceType)
                        .InstancePerLifetimeScope();
                }

                break;
        }
    }

    /// <summary>
    /// With RegisterInstance&lt;IFoo&gt;(fooImpl), the declared type IFoo differs from the runtime
    /// type, so IFoo is returned. With RegisterInstance&lt;Foo&gt;(fooImpl), the types are equal
    /// and the interfaces are searched instead.
    /// </summary>
    private Type GetServiceType<TService>(TService instance)
        where TService : IService
    {
        Type declaredType = typeof(TService);
        Type instanceType = instance.GetType();

        if (declaredType != instanceType)
        {
            return declaredType;
        }

        return FindServiceInterface(instanceType);
    }
    /// <summary>
    /// Example: if Foo : IBar and IBar : IService, the only top-level interface is IBar, and IBar's
    /// interfaces include IService, so IBar is returned. If Foo implements IService directly with
    /// no other interface, Foo itself is returned.
    /// </summary>
    private Type FindServiceInterface(Type candidateType)
    {
        // This keeps only the most-derived interfaces: any interface that another interface of the
        // candidate already inherits is dropped.
        IEnumerable<Type> interfaces = candidateType.GetInterfaces()
            .Where(interfaceType => !candidateType.GetInterfaces().Any(other => other.GetInterfaces().Contains(interfaceType)));

        // IService being a top-level interface means no narrower service interface exists, so the
        // concrete type becomes the key.
        if (interfaces.Contains(typeof(IService)))
        {
            return candidateType;
        }

        // The first top-level interface that inherits IService wins, in the order that
        // GetInterfaces returns them.
        foreach (Type interfaceType in interfaces)
        {
            if (interfaceType.GetInterfaces().Contains(typeof(IService)))
            {
                return interfaceType;
            }
        }

        return FindServiceInterface(candidateType.BaseType);
    }
    /// <summary>
    /// An attribute on the implementation, including one inherited from a base class, overrides the
    /// one on the service type.
    /// </summary>
    private ServiceRegModeAttribute.Mode GetRegMode(Type serviceType, Type implementationType)
    {
        var implementationAttribute = implementationType.GetCustomAttributes<ServiceRegModeAttribute>(true).FirstOrDefault();
        if (implementationAttribute != null)
        {
            return implementationAttribute.RegMode;
        }

        ServiceRegModeAttribute serviceAttribute = serviceType.GetCustomAttributes<ServiceRegModeAttribute>(true).FirstOrDefault();
        if (serviceAttribute != null)
        {
            return serviceAttribute.RegMode;
        }

        // With no attribute on either type, the mode falls back to Singleton.
        return new ServiceRegModeAttribute(ServiceRegModeAttribute.Mode.Singleton).RegMode;
    }
    /// <summary>
    /// The names are used only in log text. Any other enum value throws.
    /// </summary>
    private string GetRegModeName(ServiceRegModeAttribute.Mode mode)
    {
        switch (mode)
        {
            case ServiceRegModeAttribute.Mode.Singleton:
                return "Singleton";

            case ServiceRegModeAttribute.Mode.InstancePerResolve:
                return "InstancePerResolve";

            case ServiceRegModeAttribute.Mode.InstancePerLifetimeScope:
                return "InstancePerLifetimeScope";
        }

        throw new ArgumentOutOfRangeException(nameof(mode), mode, null);
    }

    void IPluginRegistry.RegisterPlugin<TPlugin>()
    {
        RegisterPlugin(typeof(TPlugin));
    }

    /// <summary>
    /// The scan covers only concrete types that implement IPlugin, and each one goes through the
    /// same checks as a direct RegisterPlugin call.
    /// </summary>
    void IPluginRegistry.Initialize(IGardalorAssembly gardalorAssembly)
    {
        if (gardalorAssembly == null)
        {
            throw new ArgumentNullException(nameof(gardalorAssembly));
        }

        var pluginInterface = typeof(IPlugin);

        _logger.LogDebug("The beginning of the registration of plugins " + pluginInterface.Name + " From the assembly " + gardalorAssembly.Name);

        foreach (Type pluginType in gardalorAssembly.GetTypesMatching<IPlugin>().Where(type => !type.IsAbstract && !type.IsInterface))
        {
            RegisterPlugin(pluginType);
        }
        AssemblyRegistered?.Invoke(gardalorAssembly.LoadedAssembly);


        _logger.LogDebug("End of plugin registration From the assembly " + gardalorAssembly.Name);
    }
    /// <summary>
    /// Unlike Register, this checks for public constructors before checking the interface, and it
    /// has no lifetime attribute lookup, so plugins are always singletons.
    /// </summary>
    private void RegisterPlugin(Type pluginType)
    {
        Type type = typeof(IPlugin);

        if (pluginType.IsAbstract || pluginType.IsInterface)
        {
            throw new ServicesRegistrationException("Implementation of service " +
                                                          pluginType.FullName +
                                                          " Can't be an interface or abstract class.");
        }

        _logger.LogDebug("Plugin is registered " + pluginType.FullName + ": " + pluginType.FullName + ".Assembly " +
                                     pluginType.Assembly.FullName + ".");

        if (pluginType.GetConstructors().Length < 1)
        {
            throw new ServicesRegistrationException("Attempt to register plugin " +
                                                          pluginType.FullName +
                                                          "which does not have public constructors.");
        }

        if (!type.IsAssignableFrom(pluginType))
        {
            throw new ServicesRegistrationException("An object " + pluginType.FullName +
                                                          " does not implement the claimed interface " + type.FullName +
                                                          ".");
        }

        // All plugins are registered under IPlugin, so Autofac can resolve them together as a
        // collection.
        _containerBuilder.RegisterType(pluginType).AsSelf().SingleInstance();

        // No lifetime is set on this mapping, but it resolves the singleton registered above, so
        // every IPlugin resolve of a given plugin returns the same object.
        _containerBuilder.Register(context => context.Resolve(pluginType)).As(type);
    }
}

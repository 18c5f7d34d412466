/*
 * Turns service, instance and plugin declarations into registrations on a ContainerBuilder shared
 * with its owner, validating each type first and throwing ServicesRegistrationException on a
 * mismatch. Each type-based registration puts the concrete class on the builder as itself and,
 * when the service type differs, adds a forwarding registration that resolves that class, so both
 * lookups reach one component with one lifetime. The lifetime comes from ServiceRegModeAttribute
 * on the implementation, then on the service, defaulting to singleton. Assembly-wide methods scan
 * an AssemblyReference for concrete types and then raise AssemblyLoaded with that assembly.
 */
using System;
using System.Linq;
using System.Reflection;
using Gardalor;
using Gardalor.Core;
using Autofac;


internal class ServiceRegistrar : IDisposable, IServiceRegistrar, IPluginHost2
    {
        private readonly ContainerBuilder _containerBuilder;
        private readonly IMcLogger _logger;

        public event Action<Assembly> AssemblyLoaded;

        public ServiceRegistrar(ContainerBuilder containerBuilder, IMcLogger logger)
        {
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

        public void Dispose()
        {
            // Dropping all subscribers stops later scans from notifying the owner; registrations
            // already on the builder stay.
            AssemblyLoaded = null;
        }


        public void RegisterService<TService, TImplementation>() where TService : IService where TImplementation : TService
        {
            RegisterService(typeof(TService), typeof(TImplementation));
        }

        public void RegisterInstance<TService>(TService implementationInstance) where TService : IService
        {
            if (implementationInstance == null)
            {
                throw new ArgumentNullException("implementationInstance");
            }

            // Null is rejected first because GetServiceType calls GetType on the instance.
            var serviceType = GetServiceType(implementationInstance);

            if (serviceType == null)
            {
                throw new ServicesRegistrationException("Переданный в качестве реализации сервиса экземпляр, не реализует IService");
            }

            RegisterInstance(serviceType, implementationInstance);
        }

        /// <summary>
        /// Same as RegisterService&lt;TService, TImplementation&gt;; both end in the private
        /// RegisterService.
        /// </summary>
        public void RegisterImplementation<TService, TImplementation>() where TService : IService where TImplementation : TService
        {
            RegisterService(typeof(TService), typeof(TImplementation));
        }

        public void RegisterServices<TService, TImplementation>(AssemblyReference gardalorAssembly) where TService : IService where TImplementation : TService
        {
            if (gardalorAssembly == null)
            {
                throw new ArgumentNullException("gardalorAssembly");
            }

            var serviceType = typeof(TService);

            _logger.LogDebug(
                string.Format("Начало регистрации сервисов {0} из сборки {1}",
                              serviceType.Name,
                              gardalorAssembly.Name));

            // Abstract types and interfaces are filtered out because RegisterService would throw
            // on them; every remaining type is registered under TService, so several
            // implementations can share one service.
            foreach (var implementationType in gardalorAssembly.GetImplementationTypes<TImplementation>().Where(type => !type.IsAbstract && !type.IsInterface))
            {
                RegisterService(serviceType, implementationType);
            }

            // Raised even when the scan found no implementations; ServiceLocator re-raises it
            // through its own AssemblyLoaded.
            var assemblyLoaded = AssemblyLoaded;
            if (assemblyLoaded != null)
            {

                assemblyLoaded(gardalorAssembly.Assembly);
            }

            _logger.LogDebug("Конец регистрации сборки " + gardalorAssembly.Name);
        }

        #region VS work

        private void RegisterInstance(Type serviceType, IService implementationInstance)
        {
            if (implementationInstance == null)
            {
                throw new ArgumentNullException("implementationInstance");
            }

            var implementationType = implementationInstance.GetType();
            _logger.LogDebug(string.Format("Регистрируется экземпляр реализации сервиса {0}:", serviceType.FullName) +
                                                 string.Format(" {0}. Сборка {1}.", implementationType.FullName, Assembly.GetAssembly(implementationType).FullName));

            if (!serviceType.IsAssignableFrom(implementationType))
            {
                throw new ServicesRegistrationException(string.Format(
                    "Объект {0} не реализует заявленный интерфейс {1}.",
                    implementationType.FullName, serviceType.FullName));
            }

            // Only the service type's attribute is read here, not the implementation's; a service
            // marked InstancePerRequest cannot be backed by one fixed object.
            var modeAttribute = serviceType.GetCustomAttributes<ServiceRegModeAttribute>().FirstOrDefault();

            if (modeAttribute != null && modeAttribute.RegMode == ServiceRegModeAttribute.Mode.InstancePerRequest)
            {
                throw new ServicesRegistrationException(string.Format(
                    "Сервис {0} помечен атрибутом возвращать новый экземпляр на запрос,",
                    serviceType.Name) + " для такого сервиса нельзя зарегистрировать конкретный экземпляр реализации.Используй регистрацию как синглтон.");
            }

            // The object goes under its concrete class, and a forwarding entry maps the service
            // type to it, so resolving either returns this same instance; for a class implementing
            // IService directly, FindServiceInterface returns the class itself and no forwarding
            // entry is added.
            _containerBuilder
                .RegisterInstance(implementationInstance)
                .As(implementationType)
                .SingleInstance();

            if (implementationType != serviceType)
            {
                _containerBuilder
                    .Register(context => context.Resolve(implementationType))
                    .As(serviceType)
                    .SingleInstance();
            }
        }

        private void RegisterService(Type serviceType, Type implementationType)
        {
            if (!typeof(IService).IsAssignableFrom(implementationType))
            {
                throw new ServicesRegistrationException(
                    string.Format("Тип {0} не реализует интерфейс {1}.", implementationType.FullName, "IService"));
            }

            if (implementationType.IsAbstract || implementationType.IsInterface)
            {
                throw new ServicesRegistrationException(
                    string.Format("Реализация сервиса {0} не может быть интерфейсом или абстрактным классом.", implementationType.FullName));
            }

            // The mode is read before the checks below because the debug message shows its name;
            // GetModeName throws ArgumentOutOfRangeException for any mode but the two handled, so
            // the switch sees only those.
            var mode = GetRegistrationMode(serviceType, implementationType);

            _logger.LogDebug(string.Format("Регистрируется реализация интерфейса {0}:", serviceType.FullName) +
                                                 string.Format(" {0}. Режим регистрации: {1}. Сборка {2}.", implementationType.FullName, GetModeName(mode),
                                                               Assembly.GetAssembly(implementationType).FullName));

            if (!serviceType.IsAssignableFrom(implementationType))
            {
                throw new ServicesRegistrationException(
                    string.Format("Объект {0} не реализует заявленный интерфейс {1}.", implementationType.FullName, serviceType.FullName));
            }

            // GetConstructors lists only public instance constructors, so a class with none is
            // refused here rather than when the container first tries to create it.
            if (implementationType.GetConstructors().Length < 1)
            {
                throw new ServicesRegistrationException(string.Format(
                    "Попытка зарегистрировать реализацию {0}, которая не имеет публичных конструкторов.", implementationType.FullName));
            }

            // When implementation and service are one type, the AsSelf registration already serves
            // the service.
            var isSeparateService = implementationType != serviceType;
            switch (mode)
            {
                case ServiceRegModeAttribute.Mode.Singleton:
                    _containerBuilder
                        .RegisterType(implementationType)
                        .AsSelf()
                        .SingleInstance();

                    // The delegate resolves the concrete singleton, so the service type and the
                    // class return the same object.
                    if (isSeparateService)
                    {
                        _containerBuilder
                            .Register(context => context.Resolve(implementationType))
                            .As(serviceType)
                            .SingleInstance();
                    }
                    break;

                case ServiceRegModeAttribute.Mode.InstancePerRequest:
                    _containerBuilder
                        .RegisterType(implementationType)
                        .AsSelf()
                        .InstancePerDependency();

                    // Both entries create a new object on every resolve, through either the
                    // service type or the class.
                    if (isSeparateService)
                    {
                        _containerBuilder
                            .Register(context => context.Resolve(implementationType))
                            .As(serviceType)
                            .InstancePerDependency();
                    }
                    break;
            }
        }

        private Type GetServiceType<TService>(TService instance) where TService : IService
        {
            // With TService = IFoo and an instance of Foo, the types differ and IFoo is returned;
            // only when the static type is the instance's own class does FindServiceInterface
            // search.
            var declaredType = typeof(TService);
            var actualType = instance.GetType();
            if (declaredType != actualType)
            {
                return declaredType;
            }

            return FindServiceInterface(actualType);
        }

        private Type FindServiceInterface(Type type)
        {
            // Keeps interfaces not inherited through another interface of the type. For Foo : IFoo
            // with IFoo : IService, the list {IFoo, IService} loses IService, leaving IFoo, which
            // extends IService and is returned; for Bar : IService, IService stays direct and Bar
            // itself is returned.
            var directInterfaces = type.GetInterfaces().Where(candidate => !type.GetInterfaces().Any(other => other.GetInterfaces().Contains(candidate)));

            if (directInterfaces.Contains(typeof(IService)))
            {
                return type;
            }
            
            foreach (var interf in directInterfaces)
            {
                if (interf.GetInterfaces().Contains(typeof(IService)))
                {
                    return interf;
                }
            }

            // With no direct interface leading to IService, the search moves to the base class.
            return FindServiceInterface(type.BaseType);
        }

        private ServiceRegModeAttribute.Mode GetRegistrationMode(Type serviceType, Type implementationType)
        {
            // The implementation's attribute wins over the service's, both lookups include
            // inherited attributes, and with neither the mode is Singleton.
            var implementationAttribute = implementationType.GetCustomAttributes<ServiceRegModeAttribute>(true).FirstOrDefault();
            if (implementationAttribute != null)
            {
                return implementationAttribute.RegMode;
            }

            var serviceAttribute = serviceType.GetCustomAttributes<ServiceRegModeAttribute>(true).FirstOrDefault();
            if (serviceAttribute != null)
            {
                return serviceAttribute.RegMode;
            }
            
            return new ServiceRegModeAttribute(ServiceRegModeAttribute.Mode.Singleton).RegMode;
        }

        private string GetModeName(ServiceRegModeAttribute.Mode mode)
        {
            switch (mode)
            {
                case ServiceRegModeAttribute.Mode.Singleton:
                    return "Singleton";
                case ServiceRegModeAttribute.Mode.InstancePerRequest:
                    return "InstancePerResolve";
                default:
                    throw new ArgumentOutOfRangeException("mode", mode, null);
            }
        }

        #endregion

        #region plugins

        void IPluginHost2.LoadPlugin<TPlugin>()
        {
            LoadPlugin(typeof(TPlugin));
        }

        void IPluginHost2.RegisterHost(AssemblyReference gardalorAssembly)
        {
            if (gardalorAssembly == null)
            {
                throw new ArgumentNullException("gardalorAssembly");
            }

            var pluginInterface = typeof(IPlugin);

            _logger.LogDebug(string.Format("Начало регистрации плагинов {0} из сборки {1}",
                                                                pluginInterface.Name,
                                                                gardalorAssembly.Name));

            // Abstract types and interfaces are filtered out before LoadPlugin, which would throw
            // on them.
            foreach (var type in gardalorAssembly.GetImplementationTypes<IPlugin>().Where(type => !type.IsAbstract && !type.IsInterface))
            {
                LoadPlugin(type);
            }

            // As in RegisterServices, the assembly is announced even if it held no plugins.
            var assemblyLoaded = AssemblyLoaded;
            if (assemblyLoaded != null)
            {
                assemblyLoaded(gardalorAssembly.Assembly);
            }

            _logger.LogDebug("Конец регистрации плагинов из сборки " + gardalorAssembly.Name);
        }

        private void LoadPlugin(Type pluginType)
        {
            var pluginInterface = typeof(IPlugin);

            if (pluginType.IsAbstract || pluginType.IsInterface)
            {
                throw new ServicesRegistrationException(
                    string.Format("Реализация сервиса {0} не может быть интерфейсом или абстрактным классом.", pluginType.FullName));
            }

            _logger.LogDebug(string.Format("Регистрируется плагин {0}:", pluginType.FullName) +
                                                 string.Format(" {0}. Сборка {1}.", pluginType.FullName,
                                                               Assembly.GetAssembly(pluginType).FullName));

            // Checked before the IPlugin test, so a type failing both reports the missing
            // constructor.
            if (pluginType.GetConstructors().Length < 1)
            {
                throw new ServicesRegistrationException(string.Format(
                    "Попытка зарегистрировать плагин {0}, который не имеет публичных конструкторов.", pluginType.FullName));
            }

            if (!pluginInterface.IsAssignableFrom(pluginType))
            {
                throw new ServicesRegistrationException(
                    string.Format("Объект {0} не реализует заявленный интерфейс {1}.", pluginType.FullName, pluginInterface.FullName));
            }

            // The class is a singleton under itself; the IPlugin entry keeps the default lifetime
            // but only forwards to that singleton, so it yields the same object. Each loaded
            // plugin adds one IPlugin entry, which ServiceLocator.GetPlugins collects.
            _containerBuilder
                .RegisterType(pluginType)
                .AsSelf()
                .SingleInstance();

            _containerBuilder
                .Register(context => context.Resolve(pluginType))
                .As(pluginInterface);
        }

        #endregion
    }

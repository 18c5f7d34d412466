/*
 * Translates service and plugin registrations into Autofac registrations on a shared
 * ContainerBuilder. Each concrete type is registered as itself with a lifetime, and when the
 * requested service type differs, a forwarding delegate maps the service type onto a resolve of
 * that concrete type, so both keys share one lifetime. The lifetime comes from
 * ServiceRegModeAttribute on the implementation, then on the service type, and defaults to
 * Singleton. The assembly-scanning methods register every concrete match and then raise
 * AssemblyRegistered with the scanned assembly.
 */
using System;
using System.Linq;
using Gardalor.Core;
using Autofac;
using Gardalor;

/// <summary>
/// Holds no registration state of its own; every call writes straight into the injected builder, so
/// registrations accumulate there in call order.
/// </summary>
internal class ServiceRegistrar : IDisposable, IServiceRegistry, IPluginRegistry {
	private readonly ContainerBuilder _containerBuilder;

	private readonly IMcLogger _logger;

	/// <summary>
	/// Raised once per scanned assembly after its types are registered, even when the scan found
	/// nothing; Dispose clears the subscribers.
	/// </summary>
	public event Action<System.Reflection.Assembly> AssemblyRegistered;

	public ServiceRegistrar(ContainerBuilder containerBuilder, IMcLogger logger) {
		if (containerBuilder == null) {
			throw new ArgumentNullException("containerBuilder");
		}
		if (logger == null) {
			throw new ArgumentNullException("logger");
		}
		_containerBuilder = containerBuilder;
		_logger = logger;
	}

	public void Dispose() {
		// Only detaches event handlers; the builder and logger stay with whoever supplied them.
		AssemblyRegistered = null;
	}

	public void RegisterService<TService, TImplementation>() where TService : IService where TImplementation : TService {
		RegisterService(typeof(TService), typeof(TImplementation));
	}

	public void RegisterInstance<TService>(TService implementationInstance) where TService : IService {
		if (implementationInstance == null) {
			throw new ArgumentNullException("implementationInstance");
		}
		// If the static TService differs from the runtime type, it becomes the service key; for
		// example, RegisterInstance<IFoo>(new Foo()) registers under IFoo, while an inferred
		// TService of Foo falls back to an interface search.
		Type type = GetServiceType(implementationInstance);
		if (type == null) {
			throw new ServicesRegistrationException("Переданный в качестве реализации сервиса экземпляр, не реализует IService");
		}
		RegisterInstance(type, implementationInstance);
	}

	/// <summary>
	/// Goes through exactly the same path as RegisterService, with the same checks and lifetime
	/// rules.
	/// </summary>
	public void RegisterServiceAs<TService, TImplementation>() where TService : IService where TImplementation : TService {
		RegisterService(typeof(TService), typeof(TImplementation));
	}

	public void RegisterWithConfig<TService, TImplementation>(PluginAssembly gardalorAssembly) where TService : IService where TImplementation : TService {
		if (gardalorAssembly == null) {
			throw new ArgumentNullException("gardalorAssembly");
		}
		Type typeFromHandle = typeof(TService);
		_logger.LogDebug(string.Format("Начало регистрации сервисов {0} из сборки {1}", typeFromHandle.Name, gardalorAssembly.Name));
		// Every concrete match is registered under the same TService, so with several
		// implementations Autofac's default resolve returns the last one registered, while an
		// enumerable resolve returns all of them.
		foreach (Type item in gardalorAssembly.FindTypes<TImplementation>().Where((Type type) => !type.IsAbstract && !type.IsInterface)) {
			RegisterService(typeFromHandle, item);
		}
		AssemblyRegistered?.Invoke(gardalorAssembly.LoadedAssembly);
		_logger.LogDebug(string.Format("Конец регистрации сборки {0}", gardalorAssembly.Name));
	}

	public void RegisterInstance(Type serviceType, IService implementationInstance) {
		if (implementationInstance == null) {
			throw new ArgumentNullException("implementationInstance");
		}
		Type implementationType = implementationInstance.GetType();
		_logger.LogDebug(string.Format("Регистрируется экземпляр реализации сервиса {0}:", serviceType.FullName) + string.Format(" {0}. Сборка {1}.", implementationType.FullName, System.Reflection.Assembly.GetAssembly(implementationType).FullName));
		if (!serviceType.IsAssignableFrom(implementationType)) {
			throw new ServicesRegistrationException($"Объект {implementationType.FullName} не реализует заявленный интерфейс {serviceType.FullName}.");
		}
		// Only the service type's attribute is consulted here; a pre-built instance cannot honour
		// a new-instance-per-resolve contract, so that combination is rejected.
		ServiceRegModeAttribute serviceRegModeAttribute = serviceType.GetCustomAttributes(typeof(ServiceRegModeAttribute), inherit: true).FirstOrDefault() as ServiceRegModeAttribute;
		if (serviceRegModeAttribute != null && serviceRegModeAttribute.RegMode == ServiceRegModeAttribute.Mode.InstancePerResolve) {
			throw new ServicesRegistrationException($"Сервис {serviceType.Name} помечен атрибутом возвращать новый экземпляр на запрос," + " для такого сервиса нельзя зарегистрировать конкретный экземпляр реализации.Используй регистрацию как синглтон.");
		}
		_containerBuilder.RegisterInstance<IService>(implementationInstance).As(implementationType).SingleInstance();
		if (implementationType != serviceType) {
			_containerBuilder.Register((IComponentContext _) => _.Resolve(implementationType)).As(serviceType).SingleInstance();
		}
	}

	private void RegisterService(Type serviceType, Type implementationType) {
		// The checks run in order: IService, concrete, mode lookup and logging, assignability to
		// serviceType, and at least one public constructor. So a type that fails a later check has
		// already been logged.
		if (!typeof(IService).IsAssignableFrom(implementationType)) {
			throw new ServicesRegistrationException($"Тип {implementationType.FullName} не реализует интерфейс {"IService"}.");
		}
		if (implementationType.IsAbstract || implementationType.IsInterface) {
			throw new ServicesRegistrationException($"Реализация сервиса {implementationType.FullName} не может быть интерфейсом или абстрактным классом.");
		}
		ServiceRegModeAttribute.Mode mode = GetRegistrationMode(serviceType, implementationType);
		// GetModeName throws for a mode value outside the three known ones, which is why the
		// switch below needs no default branch.
		_logger.LogDebug(string.Format("Регистрируется реализация интерфейса {0}:", serviceType.FullName) + string.Format(" {0}. Режим регистрации: {1}. Сборка {2}.", implementationType.FullName, GetModeName(mode), System.Reflection.Assembly.GetAssembly(implementationType).FullName));
		if (!serviceType.IsAssignableFrom(implementationType)) {
			throw new ServicesRegistrationException($"Объект {implementationType.FullName} не реализует заявленный интерфейс {serviceType.FullName}.");
		}
		if (implementationType.GetConstructors().Length < 1) {
			throw new ServicesRegistrationException($"Попытка зарегистрировать реализацию {implementationType.FullName}, которая не имеет публичных конструкторов.");
		}
		// When serviceType equals implementationType, the AsSelf registration already covers the
		// service key, and adding a forwarder would register it twice.
		bool flag = implementationType != serviceType;
		switch (mode) {
		case ServiceRegModeAttribute.Mode.Singleton:
			_containerBuilder.RegisterType(implementationType).AsSelf().SingleInstance();
			if (flag) {
				// The forwarder resolves the concrete type rather than constructing it, so IFoo
				// and Foo resolve to the same singleton. In the per-resolve case below, each
				// resolve of either key yields a new object.
				_containerBuilder.Register((IComponentContext _) => _.Resolve(implementationType)).As(serviceType).SingleInstance();
			}
			break;
		case ServiceRegModeAttribute.Mode.InstancePerResolve:
			_containerBuilder.RegisterType(implementationType).AsSelf().InstancePerDependency();
			if (flag) {
				_containerBuilder.Register((IComponentContext _) => _.Resolve(implementationType)).As(serviceType).InstancePerDependency();
			}
			break;
		case ServiceRegModeAttribute.Mode.InstancePerLifetimeScope:
			_containerBuilder.RegisterType(implementationType).AsSelf().InstancePerLifetimeScope();
			if (flag) {
				_containerBuilder.Register((IComponentContext _) => _.Resolve(implementationType)).As(serviceType).InstancePerLifetimeScope();
			}
			break;
		}
	}

	private Type GetServiceType<TService>(TService instance) where TService : IService {
		Type typeFromHandle = typeof(TService);
		Type type = instance.GetType();
		if (typeFromHandle != type) {
			return typeFromHandle;
		}
		return FindServiceInterface(type);
	}

	private Type FindServiceInterface(Type type) {
		// Keeps only the most-derived interfaces. For Foo : IFoo with IFoo : IService,
		// GetInterfaces gives {IFoo, IService}; IService is dropped because IFoo inherits it,
		// leaving {IFoo}.
		System.Collections.Generic.IEnumerable<Type> enumerable = type.GetInterfaces().Where((Type candidate) => !type.GetInterfaces().Any((Type other) => other.GetInterfaces().Contains(candidate)));
		// A class that implements IService directly, with no narrower service interface, is used
		// as its own service key.
		if (enumerable.Contains(typeof(IService))) {
			return type;
		}
		// Returns the first remaining interface that extends IService, so if there are two such
		// interfaces, the one picked depends on reflection order.
		foreach (Type item in enumerable) {
			if (item.GetInterfaces().Contains(typeof(IService))) {
				return item;
			}
		}
		// With no match at this level, the search repeats on the base class.
		return FindServiceInterface(type.BaseType);
	}

	private ServiceRegModeAttribute.Mode GetRegistrationMode(Type serviceType, Type implementationType) {
		// An attribute on the implementation overrides one on the service type, and inherit: true
		// also picks up attributes declared on base classes.
		ServiceRegModeAttribute serviceRegModeAttribute = implementationType.GetCustomAttributes(typeof(ServiceRegModeAttribute), inherit: true).FirstOrDefault() as ServiceRegModeAttribute;
		if (serviceRegModeAttribute != null) {
			return serviceRegModeAttribute.RegMode;
		}
		ServiceRegModeAttribute serviceRegModeAttribute2 = serviceType.GetCustomAttributes(typeof(ServiceRegModeAttribute), inherit: true).FirstOrDefault() as ServiceRegModeAttribute;
		if (serviceRegModeAttribute2 != null) {
			return serviceRegModeAttribute2.RegMode;
		}
		// The default comes from the attribute's constructor with Singleton, so it matches the
		// value an explicit Singleton attribute would give.
		return new ServiceRegModeAttribute(ServiceRegModeAttribute.Mode.Singleton).RegMode;
	}

	private string GetModeName(ServiceRegModeAttribute.Mode mode) {
		switch (mode) {
		case ServiceRegModeAttribute.Mode.Singleton:
			return "Singleton";
		case ServiceRegModeAttribute.Mode.InstancePerResolve:
			return "InstancePerResolve";
		case ServiceRegModeAttribute.Mode.InstancePerLifetimeScope:
			return "InstancePerLifetimeScope";
		default:
			throw new ArgumentOutOfRangeException("mode", mode, null);
		}
	}

	void IPluginRegistry.RegisterPlugin<TPlugin>() {
		RegisterPlugin(typeof(TPlugin));
	}

	void IPluginRegistry.RegisterDescriptor(PluginAssembly gardalorAssembly) {
		if (gardalorAssembly == null) {
			throw new ArgumentNullException("gardalorAssembly");
		}
		Type typeFromHandle = typeof(IPlugin);
		_logger.LogDebug(string.Format("Начало регистрации плагинов {0} из сборки {1}", typeFromHandle.Name, gardalorAssembly.Name));
		// Mirrors RegisterWithConfig, but the key is always IPlugin and each type is checked by
		// RegisterPlugin, not by the IService rules.
		foreach (Type item in gardalorAssembly.FindTypes<IPlugin>().Where((Type type) => !type.IsAbstract && !type.IsInterface)) {
			RegisterPlugin(item);
		}
		AssemblyRegistered?.Invoke(gardalorAssembly.LoadedAssembly);
		_logger.LogDebug(string.Format("Конец регистрации плагинов из сборки {0}", gardalorAssembly.Name));
	}

	private void RegisterPlugin(Type pluginType) {
		Type typeFromHandle = typeof(IPlugin);
		if (pluginType.IsAbstract || pluginType.IsInterface) {
			throw new ServicesRegistrationException($"Реализация сервиса {pluginType.FullName} не может быть интерфейсом или абстрактным классом.");
		}
		_logger.LogDebug(string.Format("Регистрируется плагин {0}:", pluginType.FullName) + string.Format(" {0}. Сборка {1}.", pluginType.FullName, System.Reflection.Assembly.GetAssembly(pluginType).FullName));
		if (pluginType.GetConstructors().Length < 1) {
			throw new ServicesRegistrationException($"Попытка зарегистрировать плагин {pluginType.FullName}, который не имеет публичных конструкторов.");
		}
		if (!typeFromHandle.IsAssignableFrom(pluginType)) {
			throw new ServicesRegistrationException($"Объект {pluginType.FullName} не реализует заявленный интерфейс {typeFromHandle.FullName}.");
		}
		// Plugins are always singletons, whatever attributes they carry.
		_containerBuilder.RegisterType(pluginType).AsSelf().SingleInstance();
		// Each plugin adds one more IPlugin registration, so an enumerable resolve of IPlugin
		// returns every plugin. The delegate has no explicit lifetime, but it resolves the
		// singleton, so every resolve returns the same plugin object.
		_containerBuilder.Register((IComponentContext _) => _.Resolve(pluginType)).As(typeFromHandle);
	}
}

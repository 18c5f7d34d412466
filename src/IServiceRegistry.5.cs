/*
 * Registry contract that binds a service type to an implementation type, to an existing instance,
 * or with an alias from a plugin assembly. Generic constraints require every implementation to
 * derive from its service.
 */
using Gardalor;

public interface IServiceRegistry
{
	void RegisterServiceType<TService, TImplementation>() where TService : IService where TImplementation : TService;
	void RegisterInstance<TService>(TService instance) where TService : IService;
	void RegisterWithAlias<TService, TImplementation>(PluginAssembly assembly) where TService : IService where TImplementation : TService;
}

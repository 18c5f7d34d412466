/*
 * Registers services in three ways: by binding an interface to an implementation, by injecting an
 * instance, or with an assembly reference; every type involved must satisfy IService.
 */
using Gardalor;

public interface IServiceContainer {
	void BindService<TService, TImplementation>() where TService : IService where TImplementation : TService;
	void InjectService<TService>(TService service) where TService : IService;
	void RegisterWithRecord<TService, TImplementation>(AssemblyReference reference) where TService : IService where TImplementation : TService;
}

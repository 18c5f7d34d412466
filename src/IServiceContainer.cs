/*
 * Registers services by interface and implementation type, as ready instances, or through a
 * factory taking an assembly; each implementation type must satisfy its service constraint.
 */
using Gardalor;

public interface IServiceContainer
{
    void RegisterService<TService, TImplementation>()
        where TService : IService
        where TImplementation : TService;

    void RegisterInstance<TService>(TService instance) where TService : IService;

    void RegisterFactory<TService, TImplementation>(IGardalorAssembly assembly) where TService : IService
        where TImplementation : TService;
}

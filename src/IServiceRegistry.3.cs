/*
 * Registers services by implementation type, by existing instance, or by factory descriptor.
 */
using Gardalor;

public interface IServiceRegistry
{
    /// <summary>
    /// The TImplementation : TService constraint turns a mismatched pair into a compile error.
    /// </summary>
    void RegisterService<TService, TImplementation>()
        where TService : IService
        where TImplementation : TService;

    void RegisterInstance<TService>(TService implementation)
        where TService : IService;

    void RegisterFactory<TService, TImplementation>(HandlerDescriptor creator)
        where TService : IService
        where TImplementation : TService;
}

/*
 * Registers services by binding a service type to an implementation type, by instance, or with a
 * factory context. The constraints require each implementation type to derive from its service
 * type.
 */
using Gardalor;

public interface IServiceBinder
{
    void BindService<TService, TImplementation>() where TService : IService where TImplementation : TService;
    void RegisterService<TService>(TService service) where TService : IService;
    void BindServiceWithFactory<TService, TImplementation>(Gardalor.Logger.ServiceRequestContext factory) where TService : IService where TImplementation : TService;
}

/// <summary>
/// Registers service implementations by interface type and implementation type, optionally with a
/// handler, and unregisters a service instance; the implementation must derive from the service
/// type, which must be an IService.
/// </summary>
public interface IServiceRegistry
{
    void RegisterService<TService, TImplementation>() where TService : Gardalor.IService where TImplementation : TService;
    void UnregisterService<TService>(TService service) where TService : Gardalor.IService;
    void RegisterServiceWithHandler<TService, TImplementation>(_aSVbDeoBowu4SDVaseja7MCp19lA handler) where TService : Gardalor.IService where TImplementation : TService;
}

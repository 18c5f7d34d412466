/// <summary>
/// Registry for IService types: it binds a service to an implementation type, registers an existing
/// instance, or unbinds a pair using a ComponentRegistration.
/// </summary>
public interface IServiceRegistry
{
    void Bind<TService, TImplementation>() where TService : Gardalor.IService where TImplementation : TService;
    void Register<TService>(TService service) where TService : Gardalor.IService;
    void Unbind<TService, TImplementation>(ComponentRegistration registration) where TService : Gardalor.IService where TImplementation : TService;
}

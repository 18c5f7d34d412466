/// <summary>
/// Loads a further registration module from the messenger-bot integration assembly through a
/// factory, and maps IProxyProvider to WebProxyService.
/// </summary>
public class ReadOnlyStateHandler : RegistrationModule
{
    public override void RegisterModules(IComponentRegistry registry, IEnvironment environment)
    {
        registry.RegisterComponentWithFactory<RegistrationModule>(ComponentPaths.MessengerBotIntegrationAssembly);
    }

    public override void RegisterServices(IServiceContainer container, IEnvironment environment)
    {
        container.RegisterService<IProxyProvider, WebProxyService>();
    }
}

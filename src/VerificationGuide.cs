/// <summary>
/// Holds two registration modules. GuardedStateHandler branches on IsGuardEnabled. When it is on,
/// it registers ExternalSystemModule directly and a no-op IServerLifecycle. When it is off, it
/// loads the external data-sync module through a factory and adds no services. SimpleStateHandler
/// only loads the web API platform module.
/// </summary>
public class GuardedStateHandler : RegistrationModule
{
    public override void RegisterModules(IComponentRegistry registry, IEnvironment environment)
    {
        if (EnvironmentHelper.IsGuardEnabled())
        {
            registry.RegisterComponent<ExternalSystemModule>();
            return;
        }

        registry.RegisterComponentWithFactory<RegistrationModule>(ComponentPaths.ExternalSystemDataSyncAssembly);
    }

    public override void RegisterServices(IServiceContainer container, IEnvironment environment)
    {
        if (!EnvironmentHelper.IsGuardEnabled())
            return;

        container.RegisterService<IServerLifecycle, NoOpService>();
    }
}

public class SimpleStateHandler : RegistrationModule
{
    public override void RegisterModules(IComponentRegistry registry, IEnvironment environment)
    {
        registry.RegisterComponentWithFactory<RegistrationModule>(ComponentPaths.WebApiServerPlatformAssembly);
    }

    public override void RegisterServices(IServiceContainer container, IEnvironment environment)
    { }
}

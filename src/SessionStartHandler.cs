/// <summary>
/// Registers ClosingQueryHandler as a plugin. Binds the start camera stream provider and a
/// ServiceFlags instance with IsStartup set to true, which is where it differs from the restart
/// handler.
/// </summary>
public class SessionStartHandler : MessageHandlerBase
{
    public override void Initialize(IPluginRegistrar registrar, EventContext context)
    {
        registrar.RegisterPlugin<ClosingQueryHandler>();
    }

    public override void Register(IServiceRegistry registry, EventContext context)
    {
        registry.RegisterService<ICameraStreamProvider, SessionStartCameraStreamProvider>();
        var flags = new ServiceFlags { IsStartup = true };
        registry.RegisterInstance<IServiceFlags>(flags);
    }
}

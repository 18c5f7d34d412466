/// <summary>
/// Registers ClosingQueryHandler as a plugin, then binds the restart camera stream provider and a
/// ServiceFlags instance with default values.
/// </summary>
public class SessionRestartHandler : MessageHandlerBase
{
    public override void Initialize(IPluginRegistrar registrar, EventContext context)
    {
        registrar.RegisterPlugin<ClosingQueryHandler>();
    }

    public override void Register(IServiceRegistry registry, EventContext context)
    {
        registry.RegisterService<ICameraStreamProvider, SessionRestartCameraStreamProvider>();
        registry.RegisterInstance<IServiceFlags>(new ServiceFlags());
    }
}

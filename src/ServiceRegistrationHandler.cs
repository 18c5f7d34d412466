/// <summary>
/// Registers four plugin types with the registrar during Initialize, in a fixed order, and adds
/// nothing to the service registry in Register.
/// </summary>
public class ServiceRegistrationHandler : MessageHandlerBase
{
    public override void Initialize(IPluginRegistrar registrar, EventContext context)
    {
        registrar.RegisterPlugin<ReportHandler>();
        registrar.RegisterPlugin<SessionRestartHandler>();
        registrar.RegisterPlugin<CleanupHandler>();
        registrar.RegisterPlugin<ReportingModule>();
    }

    public override void Register(IServiceRegistry registry, EventContext context)
    {
    }
}

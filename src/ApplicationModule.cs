/// <summary>
/// Registers three plugin modules during initialization and maps two service interfaces to their
/// implementations during service registration; neither step reads the context argument.
/// </summary>
public class ApplicationModule : MessageHandlerBase
{
    public override void Initialize(IPluginRegistrar registrar, EventContext context)
    {
        registrar.RegisterPlugin<ReportHandler>();
        registrar.RegisterPlugin<CoreServicesModule>();
        registrar.RegisterPlugin<ReportingModule>();
    }

    public override void Register(IServiceRegistry registry, EventContext context)
    {
        registry.RegisterService<IPathRegistry, AuthModule>();
        registry.RegisterService<IRequestSessionService, SimpleConnectionFactory>();
    }
}

/// <summary>
/// Forwards Initialize, Register and VisitClose to one ForwardingDispatcher and passes none of the
/// event context on. The dispatcher is built in the constructor with the logger, the integration
/// plugins IoC path and a ToggleState that starts disabled and locked.
/// </summary>
public sealed class CommandVisitorProxy : MessageHandlerBase
{
    private readonly ForwardingDispatcher _dispatcher;

    public CommandVisitorProxy()
    {
        var state = new ToggleState { IsEnabled = false, IsLocked = true };
        _dispatcher = new ForwardingDispatcher(Logger, ModulePaths.PluginConfigPaths.IntegrationPluginsIoc, state);
    }

    public override void Initialize(IPluginRegistrar registrar, EventContext context)
    {
        _dispatcher.Initialize(registrar);
    }

    public override void Register(IServiceRegistry registry, EventContext context)
    {
        _dispatcher.Register(registry);
    }

    public override void VisitClose(IComponentRegistry componentRegistry, EventContext context)
    {
        _dispatcher.VisitClose(componentRegistry);
    }
}

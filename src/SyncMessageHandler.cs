/// <summary>
/// Forwards Initialize, Register and VisitClose to a ForwardingDispatcher built with the
/// AnalysePluginsIoc path and a synchronous, locked ToggleState. The dispatcher is made in the
/// constructor body, after the base constructor has set Logger.
/// </summary>
public sealed class SyncMessageHandler : MessageHandlerBase
{
    private readonly ForwardingDispatcher dispatcher;

    public SyncMessageHandler()
    {
        var settings = new ToggleState { IsAsync = false, IsLocked = true };
        dispatcher = new ForwardingDispatcher(Logger, ModulePaths.PluginConfigPaths.AnalysePluginsIoc, settings);
    }

    public override void Initialize(IPluginRegistrar registrar, EventContext context)
    {
        dispatcher.Initialize(registrar);
    }

    public override void Register(IServiceRegistry registry, EventContext context)
    {
        dispatcher.Register(registry);
    }

    public override void VisitClose(IComponentRegistry registry, EventContext context)
    {
        dispatcher.VisitClose(registry);
    }
}

/// <summary>
/// Forwards Initialize, Register and VisitClose to a ForwardingDispatcher built with the
/// AnalysePluginsIoc path and an asynchronous, unlocked ToggleState. The dispatcher is made in the
/// constructor body, after the base constructor has set Logger.
/// </summary>
public sealed class AsyncMessageHandler : MessageHandlerBase
{
    private readonly ForwardingDispatcher dispatcher;

    public AsyncMessageHandler()
    {
        var settings = new ToggleState { IsAsync = true, IsLocked = false };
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

/// <summary>
/// Registers MessageHandlerBase plugins from the server core module path during initialization. Its
/// Register and VisitClose overrides have empty bodies.
/// </summary>
public class UpdateHandler : MessageHandlerBase
{
    public override void Initialize(IPluginRegistrar registrar, EventContext context)
    {
        registrar.RegisterPlugin<MessageHandlerBase>(ModulePaths.ServerCore);
    }

    public override void Register(IServiceRegistry registry, EventContext context)
    {
    }

    public override void VisitClose(IComponentRegistry componentRegistry, EventContext context)
    {
    }
}

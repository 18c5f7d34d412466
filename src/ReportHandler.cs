/// <summary>
/// Registers MessageHandlerBase plugins from the common module path during initialization; Register
/// adds no services.
/// </summary>
public class ReportHandler : MessageHandlerBase
{
    public override void Initialize(IPluginRegistrar registrar, EventContext context)
    {
        registrar.RegisterPlugin<MessageHandlerBase>(ModulePaths.CommonModule);
    }

    public override void Register(IServiceRegistry registry, EventContext context)
    {
    }
}

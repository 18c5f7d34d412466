/// <summary>
/// Registers one plugin under the cloud integration module path and adds no services of its own.
/// </summary>
public class BootstrapModule : MessageHandlerBase
{
    public override void Initialize(IPluginRegistrar registrar, EventContext context)
    {
        registrar.RegisterPlugin<MessageHandlerBase>(ModulePaths.CloudIntegration);
    }

    public override void Register(IServiceRegistry registry, EventContext context)
    {
    }
}

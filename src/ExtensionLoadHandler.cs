/// <summary>
/// Registers MessageHandlerBase plugins from the decoders module path during initialization and
/// binds IArchiveLookup to ArchiveLookup during registration.
/// </summary>
public class ExtensionLoadHandler : MessageHandlerBase
{
    public override void Initialize(IPluginRegistrar registrar, EventContext context)
    {
        registrar.RegisterPlugin<MessageHandlerBase>(ModulePaths.Decoders);
    }

    public override void Register(IServiceRegistry registry, EventContext context)
    {
        registry.RegisterService<IArchiveLookup, ArchiveLookup>();
    }
}

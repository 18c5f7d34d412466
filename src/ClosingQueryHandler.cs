/*
 * Plugin handler that registers archive info and a newly created cleanup options object during
 * registration. When the close step runs, it adds ClosingQueryRequestProcessor as a handler.
 */
using Gardalor.ClientServer;

public class ClosingQueryHandler : MessageHandlerBase
{
    public override void Initialize(IPluginRegistrar registrar, EventContext context)
    {
    }

    public override void Register(IServiceRegistry registry, EventContext context)
    {
        registry.RegisterService<IArchiveInfoService, ArchiveInfoService>();
        registry.RegisterInstance<ICleanupOptions>(new CleanupOptions());
    }

    public override void VisitClose(IComponentRegistry componentRegistry, EventContext context)
    {
        componentRegistry.RegisterHandler<ClosingQueryRequestProcessor>();
    }
}

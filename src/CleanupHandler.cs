/// <summary>
/// Message handler whose Initialize has no statements and whose Register binds the product edition,
/// disabled features and product type interfaces to their implementation types.
/// </summary>
public class CleanupHandler : MessageHandlerBase
{
    public override void Initialize(IPluginRegistrar registrar, EventContext context)
    {
    }

    public override void Register(IServiceRegistry registry, EventContext context)
    {
        registry.RegisterService<IProductEditionService, UnimplementedProductEditionSource>();
        registry.RegisterService<IDisabledFeaturesProvider, UnimplementedFeaturesInfoProvider>();
        registry.RegisterService<IProductTypeProvider, ProductTypeProvider>();
    }
}

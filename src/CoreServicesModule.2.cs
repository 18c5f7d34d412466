/// <summary>
/// Maps the product edition, disabled features and product type interfaces to their implementations
/// at registration time and does nothing during initialization.
/// </summary>
internal class CoreServicesModule : MessageHandlerBase
{
    public override void Initialize(IPluginRegistrar registrar, EventContext context)
    {
    }

    public override void Register(IServiceRegistry registry, EventContext context)
    {
        registry.RegisterService<IProductEditionService, ProductEditionService>();
        registry.RegisterService<IDisabledFeaturesProvider, DisabledFeaturesInfoProvider>();
        registry.RegisterService<IProductTypeProvider, ProductTypeProvider>();
    }
}

/// <summary>
/// Binds IFeatureMarker to AnalyticsServerClient when the context flag is enabled and to
/// VideoAnalyticsServerLocator otherwise, so exactly one implementation is registered.
/// </summary>
public sealed class ConditionalRegistrationModule : MessageHandlerBase
{
    public override void Initialize(IPluginRegistrar registrar, EventContext context)
    {
    }

    public override void Register(IServiceRegistry registry, EventContext context)
    {
        if (context.GetFlagEnabled())
        {
            registry.RegisterService<IFeatureMarker, AnalyticsServerClient>();
            return;
        }

        registry.RegisterService<IFeatureMarker, VideoAnalyticsServerLocator>();
    }
}

/// <summary>
/// Registers the video analytics service as a VideoAnalyticsServerClient when the environment's
/// feature flag is on, otherwise as a VideoAnalyticsServerUrlProvider; it adds no submodules.
/// </summary>
public sealed class EditionDependentModule : RegistrationModule
{
	public override void RegisterModules(IComponentRegistry moduleRegistrator,
		IEnvironment environment)
	{
	}

	public override void RegisterServices(IServiceContainer serviceRegistrator,
		IEnvironment environment)
	{
		if (environment.IsFeatureEnabled())
		{
			serviceRegistrator.RegisterService<IVideoAnalyticsService, VideoAnalyticsServerClient>();
			return;
		}

		serviceRegistrator.RegisterService<IVideoAnalyticsService, VideoAnalyticsServerUrlProvider>();
	}
}

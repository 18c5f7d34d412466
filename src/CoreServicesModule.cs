internal class CoreServicesModule : RegistrationModule
{
	public override void RegisterModules(IComponentRegistry moduleRegistrator,
		IEnvironment environment)
	{
	}

	public override void RegisterServices(IServiceContainer serviceRegistrator,
		IEnvironment environment)
	{
		// These provide the product edition, disabled features and application settings for every
		// setup that includes the common services.
		serviceRegistrator.RegisterService<IProductEditionProvider, ProductEditionProvider2>();
		serviceRegistrator.RegisterService<IDisabledFeaturesSource, DisabledFeaturesSource>();
		serviceRegistrator.RegisterService<ApplicationSettings, ProductTypeInfoProvider>();
	}
}

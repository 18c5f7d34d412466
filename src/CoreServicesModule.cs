/// <summary>
/// Registers the core platform services, mapping each interface to one implementation, and adds no
/// submodules; CommonServicesModule registers this module right after ReadOnlyStateHandler.
/// </summary>
internal class CoreServicesModule : RegistrationModule
{
	public override void RegisterModules(IComponentRegistry moduleRegistrator,
		IEnvironment environment)
	{
	}

	public override void RegisterServices(IServiceContainer serviceRegistrator,
		IEnvironment environment)
	{
		// ProductEditionProvider2 reads the edition from the Product file on first use.
		serviceRegistrator.RegisterService<IProductEditionProvider, ProductEditionProvider2>();
		serviceRegistrator.RegisterService<Gardalor.IDisabledFeaturesSource, EditionDisabledFeaturesProvider>();
		// EditionDisabledFeaturesProvider is registered here a second time, now for
		// IFeatureStatusService.
		serviceRegistrator.RegisterService<IFeatureStatusService, EditionDisabledFeaturesProvider>();
		serviceRegistrator.RegisterService<ApplicationSettings, ProductTypeInfoProvider>();
		serviceRegistrator.RegisterService<IServiceFactoryHub, ServiceFactoryHub>();
		serviceRegistrator.RegisterService<Gardalor.IServiceStatusProvider, Gardalor.ServiceStatusProvider>();
		serviceRegistrator.RegisterService<IEnvironmentInfo, HostEnvironmentInfo>();
		serviceRegistrator.RegisterService<IConfigProvider, RunnableServiceProvider>();
		serviceRegistrator.RegisterService<IDispatcherTimerScheduler, DispatcherTimerScheduler>();
		serviceRegistrator.RegisterService<INetworkInterfaceMonitor, NetworkInterfaceMonitor>();
		serviceRegistrator.RegisterService<IBufferManagerProvider, BufferManagerProvider>();
	}
}

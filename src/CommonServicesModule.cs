using Gardalor.Config;

public class CommonServicesModule : RegistrationModule
{
	public override void RegisterModules(IComponentRegistry moduleRegistrator,
		IEnvironment environment)
	{
		// This order registers the common modules; core services come after the read-only state
		// handler.
		moduleRegistrator.RegisterComponent<ReadOnlyStateHandler>();
		moduleRegistrator.RegisterComponent<CoreServicesModule>();
		moduleRegistrator.RegisterComponent<ExternalSystemModule>();
	}

	public override void RegisterServices(IServiceContainer serviceRegistrator,
		IEnvironment environment)
	{
		serviceRegistrator.RegisterService<IKeyRegistry, ExpiringKeyService>();
		serviceRegistrator.RegisterService<IRequestAuthenticator, DefaultServerConnectionFactory>();
		// The time zone service reads the config holder that the container resolves.
		serviceRegistrator.RegisterService<ITimeZoneService, TimeZoneService>();
		serviceRegistrator.RegisterService<ISelfDiagnosticsReporter2, DefaultConfigurator>();
		serviceRegistrator.RegisterService<IServerLifecycle, SelfDiagnosticsLifecycle>();
		serviceRegistrator.RegisterService<ICoreEventDistributor, CoreEventDistributor>();
		serviceRegistrator.RegisterService<IServerLifecycle, Gardalor.Scenario.ScenarioRunner>();
		serviceRegistrator.RegisterService<IStreamWriterFactory, StreamWriterFactory>();
		serviceRegistrator.RegisterService<IServerLifecycle, CameraChannelsLifecycle>();
		// No device driver pack ships; the virtual camera's plug-in registers the one device type.
		(serviceRegistrator as IPluginRegistry)?.RegisterPlugin<VirtualCamera.VirtualCameraPlugin>();
		serviceRegistrator.RegisterService<IServerLifecycle, ScheduledTasksLifecycle>();
		// Mobile push actions take the push service from the action injector.
		var mobilePush = new MobilePushService();
		serviceRegistrator.RegisterInstance<IMobilePushService>(mobilePush);
		ActionDependencyInjector.MobilePush = mobilePush;
	}
}

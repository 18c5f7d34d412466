/// <summary>
/// Defines a base module and three variants that register the same shared services and then
/// subscribe one additional step type each. Every override calls its base first. As a result, a
/// derived module subscribes RootStep and anything the base class adds before it subscribes its own
/// step. All variants inherit the service registrations unchanged.
/// </summary>
public class CommonServicesModule : ServicesModuleBase
{
	public override void RegisterModules(IEventBus moduleRegistrator, StepEnvironment environment)
	{
		base.RegisterModules(moduleRegistrator, environment);
		moduleRegistrator.Subscribe<RootStep>();
	}

	public override void RegisterServices(IServiceRegistry serviceRegistrator, StepEnvironment environment)
	{
		base.RegisterServices(serviceRegistrator, environment);
		// A single CommonService instance is created at registration time and handed to the
		// registry, while the camera source below is mapped by type.
		serviceRegistrator.Register<ICommonService>(new CommonService());
		serviceRegistrator.Bind<ICameraStreamsSource, NullCameraStreamsSource>();
	}
}

public class ExtendedServicesModule : CommonServicesModule
{
	public override void RegisterModules(IEventBus moduleRegistrator, StepEnvironment environment)
	{
		base.RegisterModules(moduleRegistrator, environment);
		moduleRegistrator.Subscribe<ServiceStep>();
	}
}

public class AlternateServicesModule : CommonServicesModule
{
	public override void RegisterModules(IEventBus moduleRegistrator, StepEnvironment environment)
	{
		base.RegisterModules(moduleRegistrator, environment);
		moduleRegistrator.Subscribe<AlternateStep>();
	}
}

public class AdditionalServicesModule : CommonServicesModule
{
	public override void RegisterModules(IEventBus moduleRegistrator, StepEnvironment environment)
	{
		base.RegisterModules(moduleRegistrator, environment);
		moduleRegistrator.Subscribe<DesktopStep>();
	}
}

/// <summary>
/// Registration module that adds NotificationVisitor, DefaultLoginStateVisitor, PermissionVisitor
/// and ExternalSystemModule to the component registry in that order, and registers no services.
/// </summary>
public class CoreServicesModule2 : RegistrationModule
{
	public override void RegisterModules(IComponentRegistry moduleRegistrator, IEnvironment environment)
	{
		moduleRegistrator.RegisterComponent<NotificationVisitor>();
		moduleRegistrator.RegisterComponent<DefaultLoginStateVisitor>();
		moduleRegistrator.RegisterComponent<PermissionVisitor>();
		moduleRegistrator.RegisterComponent<ExternalSystemModule>();
	}

	public override void RegisterServices(IServiceContainer serviceRegistrator, IEnvironment environment)
	{
	}
}

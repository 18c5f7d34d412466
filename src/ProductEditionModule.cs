/// <summary>
/// Adds a factory-created RegistrationModule from the edition modules assembly path and registers
/// no services itself.
/// </summary>
public class ProductEditionModule : RegistrationModule
{
	public override void RegisterModules(IComponentRegistry moduleRegistrator,
		IEnvironment environment)
	{
		moduleRegistrator.RegisterComponentWithFactory<RegistrationModule>(ComponentPaths.EditionModulesAssembly);
	}

	public override void RegisterServices(IServiceContainer serviceRegistrator,
		IEnvironment environment)
	{
	}
}

/*
 * Registers the nested ExternalSystemStub as the IExternalSystemRegistrar this module provides,
 * and adds no submodules.
 */
using Gardalor;

public partial class ExternalSystemModule : RegistrationModule
{
	public override void RegisterModules(IComponentRegistry moduleRegistrator,
		IEnvironment environment)
	{
	}

	public override void RegisterServices(IServiceContainer serviceRegistrator,
		IEnvironment environment)
	{
		serviceRegistrator.RegisterService<IExternalSystemRegistrar, ExternalSystemStub>();
	}

	private partial class ExternalSystemStub : IService, IExternalSystemRegistrar
	{
	}
}

/*
 * Registration module whose only work is asking the component registry for a factory-built
 * RegistrationModule from the ConfigStorageAssembly path; it registers no services.
 */
namespace Gardalor
{
	public class ConfigStorageModule : global::RegistrationModule
	{
		public override void RegisterModules(global::IComponentRegistry moduleRegistrator, global::IEnvironment environment)
		{
			moduleRegistrator.RegisterComponentWithFactory<global::RegistrationModule>(global::ComponentPaths.ConfigStorageAssembly);
		}

		public override void RegisterServices(global::IServiceContainer serviceRegistrator, global::IEnvironment environment)
		{
		}
	}
}

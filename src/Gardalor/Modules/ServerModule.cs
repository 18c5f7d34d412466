using Gardalor.Config;
using Gardalor.Core;

namespace Gardalor.Modules
{
	/// <summary>
	/// The server's root: the common services and config, as the test roots have them, then the
	/// modules through which the server loads its parts (decoders, config storage, the edition, the
	/// integrations, the web API server and the analysis plugins).
	/// </summary>
	public class ServerModule : DependentModule<ICommonConfigReader, CommonConfigHolder>
	{
		public override void RegisterModules(IComponentRegistry moduleRegistrator,
			IEnvironment environment)
		{
			moduleRegistrator.RegisterComponent<CommonServicesModule>();
			moduleRegistrator.RegisterComponent<CommonConfigModule<CommonConfigHolder>>();
			moduleRegistrator.RegisterComponent<ModuleRegistrar>();
			moduleRegistrator.RegisterComponent<ConfigStorageModule>();
			moduleRegistrator.RegisterComponent<ProductEditionModule>();
			moduleRegistrator.RegisterComponent<EditionDependentModule>();
			moduleRegistrator.RegisterComponent<GuardedStateHandler>();
			moduleRegistrator.RegisterComponent<SimpleStateHandler>();
			moduleRegistrator.RegisterComponent<LocalStorageModule>();
			moduleRegistrator.RegisterComponent<MessengerIntegrationModule>();
		}

		/// <summary>
		/// The server's own request processors (the server library's, built into the program) are
		/// registered from their RequestProcessorRegInfo and RawRequestProcessorRegInfo attributes.
		/// </summary>
		public override void PrepareModuleRegistration(IMessageBus messageBus, IEnvironment environment)
		{
			messageBus.Dispatch(ComponentPaths.ServerLibAssembly);
		}

		/// <summary>
		/// Left empty, since only the modules carry the registrations.
		/// </summary>
		protected override void RegisterServicesWithDep(
			IServiceContainer serviceRegistrator, IEnvironment environment)
		{
		}
	}
}

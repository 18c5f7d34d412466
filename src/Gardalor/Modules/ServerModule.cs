using Gardalor.Config;
using Gardalor.ConfigProviding;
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
		/// The config reader holds the common config of the single-server config file (an empty
		/// config when there is none); the modules carry the other registrations.
		/// </summary>
		protected override void RegisterServicesWithDep(
			IServiceContainer serviceRegistrator, IEnvironment environment)
		{
			var singleServerConfig = new SingleServerConfigReader().TryGetSingleServerConfig();
			serviceRegistrator.RegisterInstance(singleServerConfig == null
				? CommonConfigHolder.EmptyConfigHolder
				: new CommonConfigHolder(singleServerConfig.Config));
		}
	}
}

/*
 * Builds a ladder of test registration modules, each calling its base's RegisterModules first and
 * then adding one component. TestModuleWithConfig registers the common services and a common
 * config module for the chosen config reader. TestModuleWithDecoders adds ModuleRegistrar, a
 * ServiceStatus instance as IServiceSettings and CameraStreamsService, and the integration, client
 * and server variants each add one more component on top. The non-generic forms fix the reader to
 * CommonConfigHolder.
 */
using Gardalor.Config;
using Gardalor.Core;

namespace Gardalor.Modules
{
	public class TestModuleWithDecoders : TestModuleWithDecoders<CommonConfigHolder> { }

	public class TestModuleWithDecoders<TConfigReader> : TestModuleWithConfig<TConfigReader>
		where TConfigReader : ICommonConfigReader
	{
		public override void RegisterModules(IComponentRegistry moduleRegistrator,
			IEnvironment environment)
		{
			base.RegisterModules(moduleRegistrator, environment);

			moduleRegistrator.RegisterComponent<ModuleRegistrar>();
		}

		public override void RegisterServices(IServiceContainer serviceRegistrator,
			IEnvironment environment)
		{
			base.RegisterServices(serviceRegistrator, environment);
			// A fresh ServiceStatus is created on each RegisterServices call and registered as a
			// ready instance.
			serviceRegistrator.RegisterInstance<IServiceSettings>(new ServiceStatus());

			serviceRegistrator.RegisterService<ICameraStreamsSession, CameraStreamsService>();
		}
	}

	public class TestModuleWithIntegrationPlugins : TestModuleWithDecoders
	{
		public override void RegisterModules(IComponentRegistry moduleRegistrator,
			IEnvironment environment)
		{
			base.RegisterModules(moduleRegistrator, environment);

			moduleRegistrator.RegisterComponent<GuardedStateHandler>();
		}
	}

	public class TestModuleWithClientPlugins : TestModuleWithDecoders
	{
		public override void RegisterModules(IComponentRegistry moduleRegistrator,
			IEnvironment environment)
		{
			base.RegisterModules(moduleRegistrator, environment);

			moduleRegistrator.RegisterComponent<RemoteStorageModule>();
		}
	}

	/// <summary>
	/// Passes ICommonConfigReader and TConfigReader as DependentModule's type arguments; its
	/// RegisterServicesWithDep adds nothing.
	/// </summary>
	public class TestModuleWithConfig<TConfigReader> :
		DependentModule<ICommonConfigReader, TConfigReader>
		where TConfigReader : ICommonConfigReader
	{
		public override void RegisterModules(IComponentRegistry moduleRegistrator,
			IEnvironment environment)
		{
			moduleRegistrator.RegisterComponent<CommonServicesModule>();
			moduleRegistrator.RegisterComponent<CommonConfigModule<TConfigReader>>();
		}

		protected override void RegisterServicesWithDep(
			IServiceContainer serviceRegistrator, IEnvironment environment)
		{
		}
	}

	public class TestModuleWithEmptyConfig : TestModuleWithConfig<CommonConfigHolder> { }

	public class TestModuleWithServerPlugins : TestModuleWithDecoders
	{
		public override void RegisterModules(IComponentRegistry moduleRegistrator,
			IEnvironment environment)
		{
			base.RegisterModules(moduleRegistrator, environment);

			moduleRegistrator.RegisterComponent<LocalStorageModule>();
		}
	}
}

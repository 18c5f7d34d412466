/*
 * Registration module that passes module registration, service registration and
 * module-registration preparation to a PluginLoader. The loader is built with the logger and the
 * analysis plugin config path and is flagged for audio, not video.
 */
using Gardalor;

public sealed class RemoteStorageModule : RegistrationModule
{
	private readonly PluginLoader _pluginLoader;

	public RemoteStorageModule()
	{
		var flags = new FlagPair()
		{
			HasAudio = true, HasVideo = false
		};
		_pluginLoader = new PluginLoader(Logger, ComponentPaths.PluginConfigPaths.AnalysePluginsConfigPath, flags);
	}

	public override void RegisterModules(IComponentRegistry moduleRegistrator, IEnvironment environment)
	{
		_pluginLoader.RegisterModules(moduleRegistrator);
	}

	public override void RegisterServices(IServiceContainer serviceRegistrator, IEnvironment environment)
	{
		_pluginLoader.RegisterServices(serviceRegistrator);
	}

	public override void PrepareModuleRegistration(IMessageBus environment, IEnvironment host)
	{
		_pluginLoader.PrepareModuleRegistration(environment);
	}
}

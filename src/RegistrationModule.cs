/*
 * Base for registration modules. Each subclass must register components and services, may override
 * three empty preparation and completion hooks, and receives a logger set in the constructor.
 * LocalStorageModule hands all of its work to a PluginLoader configured for video without audio.
 */
using Gardalor;

public abstract class RegistrationModule
{
	private IMcLogger _logger;

	/// <summary>
	/// Only subclasses and this assembly can create modules. Logger is set here because the base
	/// constructor runs before subclass constructors, which can then pass it on.
	/// </summary>
	protected internal RegistrationModule()
	{
		Logger = LogHost.AppConstructLogger;
	}

	public abstract void RegisterModules(IComponentRegistry moduleRegistrator, IEnvironment environment);

	public abstract void RegisterServices(IServiceContainer serviceRegistrator, IEnvironment environment);

	#region Инициализация и деинициализация

	protected IMcLogger Logger
	{
		get
		{
			return _logger;
		}
		private set
		{
			_logger = value;
		}
	}

	/// <summary>
	/// The hooks do nothing by default, so subclasses override only the stages they need.
	/// </summary>
	public virtual void PrepareModuleRegistration(IMessageBus environment, IEnvironment host)
	{
	}

	public virtual void PrepareServiceRegistration(IDependencyContainer environment, IEnvironment host)
	{
	}

	public virtual void CompleteRegistration(IRestResolverRegistry environment, IEnvironment host)
	{
	}

#endregion
}


public sealed class LocalStorageModule : RegistrationModule
{
	private readonly PluginLoader _pluginLoader;

	public LocalStorageModule()
	{
		var flags = new FlagPair()
		{
			HasAudio = false, HasVideo = true
		};
		// The loader is built once per module, and each registration stage below forwards to it.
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

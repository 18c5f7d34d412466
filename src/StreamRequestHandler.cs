/// <summary>
/// A registration module that hands each of its three registration stages to one PluginLoader. That
/// loader is built for the stream request handler plugin path, with audio flagged on and video off.
/// </summary>
public sealed class StreamRequestHandler : RegistrationModule
{
    private readonly PluginLoader _pluginLoader;

    public StreamRequestHandler()
    {
        FlagPair flags = new FlagPair
        {
            HasAudio = true,
            HasVideo = false
        };

        // The loader is created once, so RegisterModules, RegisterServices and
        // PrepareModuleRegistration all share it and its flags.
        _pluginLoader = new PluginLoader(Log, ComponentPaths.PluginConfigPaths.StreamRequestHandler, flags);
    }

    public override void RegisterModules(IComponentRegistry registry, IEnvironment environment)
    {
        _pluginLoader.RegisterModules(registry);
    }

    public override void RegisterServices(IServiceContainer services, IEnvironment environment)
    {
        _pluginLoader.RegisterServices(services);
    }

    public override void PrepareModuleRegistration(IMessageBus messageBus, IEnvironment environment)
    {
        _pluginLoader.PrepareModuleRegistration(messageBus);
    }
}

namespace Gardalor
{
    /// <summary>
    /// An external plugin: the application finds it among the registered plugins and initializes it with the plugin host.
    /// </summary>
    public interface IPlugin
    {
        string Name { get; }

        void Initialize(IPluginHost host);
    }
}

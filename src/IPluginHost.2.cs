/*
 * Loads plugins by type and registers component factories.
 */
using Gardalor;

internal interface IPluginHost {
    void LoadPlugin<T>() where T : IPlugin;
    void RegisterFactory(IComponentFactory factory);
}

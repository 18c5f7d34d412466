/*
 * Internal registry that takes plugin types generically and plugin handlers as objects.
 */
using Gardalor;

internal interface IPluginRegistry
{
    void RegisterPlugin<T>() where T : IPlugin;
    void RegisterHandler(PluginHandler handler);
}

/*
 * Registers plugins either by a type parameter constrained to IPlugin or by a descriptor.
 */
using Gardalor;

internal interface IPluginRegistry
{
    void RegisterPlugin<T>() where T : IPlugin;
    void Register(PluginDescriptor plugin);
}

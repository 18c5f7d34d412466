/*
 * Registers plugin types by generic parameter and initializes from an assembly.
 */
using Gardalor;

internal interface IPluginRegistry
{
    void RegisterPlugin<T>() where T : IPlugin;
    void Initialize(IGardalorAssembly gardalorAssembly);
}

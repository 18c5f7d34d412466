/// <summary>
/// Registers a MessageHandlerBase-derived handler type, either by type alone or from a given plugin
/// assembly.
/// </summary>
public interface IPluginRegistrar
{
    void RegisterPlugin<THandler>() where THandler : MessageHandlerBase;
    void RegisterPlugin<THandler>(PluginAssembly pluginAssembly) where THandler : MessageHandlerBase;
}

/// <summary>
/// Registers handlers and descriptors, and command handlers by name.
/// </summary>
public interface IComponentRegistry
{
    void RegisterHandler<T>() where T : IRequestHandler;
    void AddDescriptor(PluginAssembly pluginAssembly);
    void RegisterCommandHandler<T>(string name) where T : IActionCommand;
}

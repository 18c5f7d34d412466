using Gardalor;

/// <summary>
/// Plugins are registered by type, and descriptors by an assembly reference.
/// </summary>
public interface IPluginHost : IService
{
    void RegisterPlugin<T>() where T : IPlugin;
    void RegisterDescriptor(AssemblyReference type2Id);
}

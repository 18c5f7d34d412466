/// <summary>
/// Describes the running product: its name, its version and the network protocol version it
/// speaks (Description).
/// </summary>
public interface IPluginDescriptor
{
    string Name { get; }

    string Version { get; }

    string Description { get; }
}

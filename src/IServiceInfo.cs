/*
 * A service that describes itself by name, version, description and priority.
 */
using Gardalor;

public interface IServiceInfo : IService
{
    string Name { get; }
    string Version { get; }
    string Description { get; }
    int Priority { get; }
}

/*
 * Service contract describing a module by name, version, summary and an integer priority.
 */
using Gardalor;

public interface IModuleInfo : IService
{
    string Name { get; }
    string Version { get; }
    string Summary { get; }
    int Priority { get; }
}

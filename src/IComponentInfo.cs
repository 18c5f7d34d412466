/*
 * Service contract describing a component by name, version and description, with an integer order
 * value.
 */
using Gardalor;

public interface IComponentInfo : IService
{
	string Name { get; }
	string Version { get; }
	string Description { get; }
	int Order { get; }
}

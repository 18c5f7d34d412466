/// <summary>
/// Contract registering a handler type by generic argument, or a service from a plugin assembly.
/// </summary>
public interface IRequestHandlerRegistry
{
	void RegisterHandler<THandler>() where THandler : IRequestHandler;
	void RegisterService(PluginAssembly assembly);
}

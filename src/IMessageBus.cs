/// <summary>
/// Registers request handler types and named command handler types, and dispatches an assembly.
/// </summary>
public interface IMessageBus
{
    void RegisterRequestHandler<T>() where T : IRequestProcessor2;
    void Dispatch(IGardalorAssembly assembly);
    void RegisterCommandHandler<T>(string commandName) where T : ICommandHandler;
}

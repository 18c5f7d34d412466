/// <summary>
/// Registration contract for processor types, handler factories, and handler types bound to a
/// provider name.
/// </summary>
public interface IRequestRegistry
{
    void RegisterProcessor<TRequest>()
        where TRequest : IRequestProcessor;

    void RegisterFactory(HandlerDescriptor requestHandlerFactory);

    void RegisterHandler<TRequest>(string providerName)
        where TRequest : IRequestHandler;
}

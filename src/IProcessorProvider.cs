/*
 * Service contract that picks a request processor from a typed request, or a handler by provider
 * name.
 */
using Gardalor;

public interface IProcessorProvider : IService
{
    IRequestProcessor GetRequestProcessor<TRequest>(TRequest request) where TRequest : Request;

    IRequestHandler GetRequestHandler(string providerName);
}

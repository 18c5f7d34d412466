/*
 * Service that resolves a resource handler from a raw frame provider locator, with a separate
 * default response.
 */
using Gardalor;

public interface IRequestResponder : IService
{
    ResourceHandler ResolveRequest(IRawFrameProviderLocator providerLocator);
    ResourceHandler GetDefaultResponse();
}

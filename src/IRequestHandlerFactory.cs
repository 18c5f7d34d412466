/*
 * Service contract creating a request handler for any request type that implements IChannelInfo.
 */
using Gardalor;

public interface IRequestHandlerFactory : IService
{
	IRequestHandler CreateHandler<TRequest>(TRequest request) where TRequest : IChannelInfo;
}

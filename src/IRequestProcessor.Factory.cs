/// <summary>
/// The request processor factory the network workers are handed (RequestHandlerFactory is the one
/// the server creates): it finds the processor registered for a request.
/// </summary>
public interface IRequestProcessor
{
    /// <summary>
    /// The processor for the request, with the caller's context set on it.
    /// </summary>
    IRequestProcessor2 ProcessRequest<TRequest>(TRequest request, IUserHolder userHolder) where TRequest : IServerRequestInfo;

    /// <summary>
    /// Only looks the processor up, to learn its registration before the request is authorized.
    /// </summary>
    IRequestProcessor2 ValidateRequest<TRequest>(TRequest request) where TRequest : IServerRequestInfo;
}

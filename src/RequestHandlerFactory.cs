/*
 * Adapts a client session's processor lookup to IRequestProcessor. ProcessRequest fetches the
 * processor for a request and passes it the user context, logging and rethrowing lookup failures,
 * while ValidateRequest only performs the lookup.
 */
using System;

public class RequestHandlerFactory : IRequestProcessor
{
  private readonly IClientSession _requestProcessorLocator;

  public RequestHandlerFactory(IClientSession requestProcessorLocator)
  {
    if (requestProcessorLocator == null)
      throw new ArgumentNullException("requestProcessorLocator");

    _requestProcessorLocator = requestProcessorLocator;
  }

  public IRequestProcessor2 ProcessRequest<TRequest>(TRequest ar, IUserHolder authInfo) where TRequest : IServerRequestInfo
  {
    try
    {
      var handler = _requestProcessorLocator.GetRequestProcessor(ar);
      handler.SetParameters(authInfo);
      return handler;
    }
    catch (Exception ex)
    {
      LogHost.LogException(ex, string.Format("Error receiving handler for request '{0}'", typeof(TRequest)));
      throw;
    }
  }
  public IRequestProcessor2 ValidateRequest<TRequest>(TRequest ar) where TRequest : IServerRequestInfo
  {
    // No parameters are set here, and errors propagate unlogged.
    return _requestProcessorLocator.GetRequestProcessor(ar);
  }
}

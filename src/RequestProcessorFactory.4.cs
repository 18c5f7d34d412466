/*
 * Obtains request handlers from an injected factory, which the constructor requires to be
 * non-null. Dispatch also hands the request context to the new handler through SetParameters, and
 * on failure it logs the error with the request type and rethrows it. SendRequest only creates the
 * handler, with no parameters and no logging.
 */
using System;

public class RequestProcessorFactory : IRequestDispatcher
{
    private readonly IRequestHandlerFactory _requestProcessorLocator;
    public RequestProcessorFactory(IRequestHandlerFactory requestProcessorLocator)
    {
        if ( requestProcessorLocator == null )
        {
            throw new ArgumentNullException("requestProcessorLocator");
        }
        _requestProcessorLocator = requestProcessorLocator;
    }

    public IRequestHandler Dispatch<T>(T request, IRequestContext ipInfo) where T : IChannelInfo
    {
        try
        {
            IRequestHandler result = _requestProcessorLocator.CreateHandler<T>(request);
            result.SetParameters(ipInfo);
            return result;
        }
        catch ( Exception ex )
        {
            LogHost.LogException(ex,
                                          string.Format("Ошибка при получении обработчика для запроса '{0}'",
                                                        typeof(T)));
            throw;
        }
    }

    public IRequestHandler SendRequest<T>(T request) where T : IChannelInfo
    {
        return _requestProcessorLocator.CreateHandler<T>(request);
    }
}

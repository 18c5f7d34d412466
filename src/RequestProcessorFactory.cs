/*
 * Wraps a request-processor locator to create the handler for a request; one variant also passes
 * the user holder and logs failures.
 */
using System;

public class RequestProcessorFactory : CallbackHandler
{
    private readonly IRequestProcessorLocator _requestProcessorLocator;

    public RequestProcessorFactory(IRequestProcessorLocator requestProcessorLocator)
    {
        if (requestProcessorLocator == null)
        {
            throw new ArgumentNullException("requestProcessorLocator");
        }

        _requestProcessorLocator = requestProcessorLocator;
    }

    /// <summary>
    /// The log message names the compile-time type T, which can differ from the request's runtime
    /// type; the exception is then rethrown unchanged.
    /// </summary>
    public IRequestHandler CreateProcessorWithParameters<T>(T request, IUserHolder userHolder)
        where T : IRequest
    {
        try
        {
            IRequestHandler processor = _requestProcessorLocator.CreateRequestHandler<T>(request);
            processor.SetParameters(userHolder);
            return processor;
        }
        catch (Exception ex)
        {
            ErrorLogger.Exception(ex, string.Format("Ошибка при получении обработчика для запроса '{0}'", typeof(T)));
            throw;
        }
    }

    /// <summary>
    /// No user holder is set and nothing is logged; the dispatcher calls this only to read the
    /// handler's status attribute.
    /// </summary>
    public IRequestHandler CreateProcessor<T>(T request)
        where T : IRequest {
        return _requestProcessorLocator.CreateRequestHandler<T>(request);
    }
}

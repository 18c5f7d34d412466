/*
 * Obtains request processors from a handler service in two ways. Convert also passes the request
 * context to the processor, and logs any failure with the request type before rethrowing it.
 * ConvertTo returns the service's processor as is, without parameters or logging.
 */
using System;
using Gardalor;
using Gardalor.Util;

public class RequestProcessorFactory :IRequestProcessorFactory
{
	private readonly IRequestHandlerService _requestProcessorLocator;

	public RequestProcessorFactory(IRequestHandlerService requestProcessorLocator)
	{
		if( requestProcessorLocator == null)
		{
			throw new ArgumentNullException("requestProcessorLocator");
		}
		_requestProcessorLocator = requestProcessorLocator;
	}

	public IRequestProcessor Convert<TRequest>( TRequest request, IRequestContext context) where TRequest : IServerConnection
	{
		try
		{
			IRequestProcessor processor = _requestProcessorLocator.HandleRequest<TRequest>( request);
			processor.SetParameters( context);
			return processor;
		}
		catch( Exception ex)
		{
			ErrorLogger.Log( ex, string.Format("Ошибка при получении обработчика для запроса '{0}'", typeof(TRequest)));
			throw;
		}
	}

	public IRequestProcessor ConvertTo<TRequest>( TRequest request) where TRequest : IServerConnection
	{
		return _requestProcessorLocator.HandleRequest<TRequest>( request);
	}
}

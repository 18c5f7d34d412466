/*
 * Resolves request processors by passing each request to the extension host's AddExtension and
 * returning the result. Resolve does only that; ResolveWithUser also passes the user context to
 * the processor's SetParameters, logs any failure together with the request type, and rethrows it.
 */
using System;
using System.Collections.Concurrent;
using System.Security.Cryptography;

using Gardalor;
using Autofac;

public class RequestProcessorFactory : IEntityResolver
{
    private readonly IExtensionHost _requestProcessorLocator;

    public RequestProcessorFactory(IExtensionHost requestProcessorLocator)
    {
        // Fails at construction so resolution never reaches a null host.
        if (requestProcessorLocator == null) throw new ArgumentNullException(nameof(requestProcessorLocator));

        _requestProcessorLocator = requestProcessorLocator;
    }

    public IRequestProcessor ResolveWithUser<TRequest>(TRequest request, IUserContext logicalUser) 
        where TRequest: IConnectionDescriptor
    {
        try
        {
            var locator = _requestProcessorLocator.AddExtension<TRequest>(request);
            locator.SetParameters(logicalUser);

            return locator;
        }
        catch(Exception exception)
        {
            LogHost.LogException(exception, $"Ошибка при получении обработчика для запроса \'{typeof(TRequest)}\'");
            throw;
        }
    }

    public IRequestProcessor Resolve<TRequest>(TRequest request) 
        where TRequest: IConnectionDescriptor
    {
        return _requestProcessorLocator.AddExtension<TRequest>(request);
    }
}

/*
 * Resolves request processors and named server commands from an Autofac container, opening a fresh
 * child lifetime scope for every resolution. Requests other than RawRequest are resolved by their
 * runtime type, RawRequest ones by the name in RequestType under their runtime type, and commands
 * by name. Any resolution failure becomes a ServiceResolveException that is logged through LogHost
 * and then rethrown.
 */
using Gardalor;
using Gardalor.Core;

using Autofac;

internal class AutofacHandlerResolver : IService, IExtensionHost
{
    private readonly IContainer _container;

    public AutofacHandlerResolver(IContainer container)
    {
        if (container == null)
        {
            throw new System.ArgumentNullException("container");
        }

        this._container = container;
    }

    public IRequestProcessor AddExtension<T>(T request)
        where T : IConnectionDescriptor
    {
        if (request == null)
        {
            throw new ServiceResolveException("Экземпляр запроса, переданый для создания обработчика, = null");
        }

        // The service key is the request's own runtime type, so the container must map that type
        // to an IRequestProcessor implementation. Otherwise the resolve or cast in
        // CreateRequestProcessor fails and is reported as a resolve error.
        var processorRequest = request as RawRequest;
        if (processorRequest == null)
        {
            return this.CreateRequestProcessor(request.GetType());
        }

        return this.GetHttpRequestProcessor(processorRequest.GetType(), processorRequest.RequestType);
    }

    public IServerCommand GetExtension(string name)
    {
        // Whitespace-only names are rejected along with null and empty ones before the container
        // is touched.
        if (string.IsNullOrWhiteSpace(name))
        {
            throw new ServiceResolveException("Имя команды, переданой для создания обработчика - пустое или = null");
        }

        try
        {
            // The child scope is not disposed here, which would dispose the handler before use;
            // resolving from the container would keep every handler until shutdown.
            return this._container.BeginLifetimeScope().ResolveNamed<IServerCommand>(name);
        }
        catch (System.Exception)
        {
            // The caught exception is not attached here, unlike in CreateRequestProcessor, which
            // keeps it as the inner exception.
            var serviceResolveException = new ServiceResolveException(string.Format("Обработчик http команды {0} не был зарегистрирован.", name));
            LogHost.LogException(serviceResolveException, "Ошибка при получении обработчика http команды.");
            throw serviceResolveException;
        }
    }

    private IRequestProcessor CreateRequestProcessor(System.Type requestProcessorType)
    {
        try
        {
            return (IRequestProcessor)this._container.BeginLifetimeScope().Resolve(requestProcessorType);
        }
        catch (System.Exception excep)
        {
            var serviceResolveException = new ServiceResolveException(
                string.Format("Обработчик запроса {0} не был зарегистрирован, либо его не удалось создать.", requestProcessorType.FullName),
                excep);
            LogHost.LogException(serviceResolveException, "Ошибка при получении обработчика запроса.");
            throw serviceResolveException;
        }
    }

    private IRequestProcessor GetHttpRequestProcessor(System.Type httpRequestProcessorType, string name)
    {
        try
        {
            // For a RawRequest whose RequestType is "ping", this resolves the component registered
            // under the name "ping" with the request's runtime type as the service.
            return (IRequestProcessor)this._container.BeginLifetimeScope().ResolveNamed(name, httpRequestProcessorType);
        }
        catch (System.Exception)
        {
            var serviceResolveException = new ServiceResolveException(string.Format("Обработчик http запроса {0} не был зарегистрирован.", name));
            LogHost.LogException(serviceResolveException, "Ошибка при получении обработчика http запроса.");
            throw serviceResolveException;
        }
    }
}

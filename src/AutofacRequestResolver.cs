/*
 * Resolves command processors, request handlers and named action commands from an Autofac lifetime
 * scope, turning every resolve failure into a ServiceResolveException that is logged through
 * ErrorLogger and then thrown. The resolver owns the scope it receives: Dispose disposes it, and
 * Clone gives a new resolver over a child scope. Request handlers and action commands come from a
 * new child scope per call. SendCommand resolves directly from the owned scope and passes the
 * session as a constructor argument.
 */
using System;
using Gardalor;
using Gardalor.ClientServer.WebSockets;
using Gardalor.Core;
using Autofac;

internal class AutofacRequestResolver : IService, IDisposable, IContainerServiceProvider
{
    private readonly ILifetimeScope _scope;

    /// <summary>
    /// A null scope is rejected at once, so _scope is never null after construction.
    /// </summary>
    public AutofacRequestResolver(ILifetimeScope scope)
    {
        if (scope == null)
        {
            throw new ArgumentNullException("scope");
        }

        _scope = scope;
    }

    /// <summary>
    /// The new resolver owns the child scope, so disposing the clone ends only that child and
    /// leaves this resolver's scope alive.
    /// </summary>
    public IContainerServiceProvider Clone()
    {
        return new AutofacRequestResolver(_scope.BeginLifetimeScope());
    }

    public ICommandProcessor SendCommand(CommandType commandType, IAuthenticatedSession channel)
    {
        try
        {
            // The TypedParameter fills any constructor parameter of type IAuthenticatedSession
            // with this channel, so processors get the current session without it being registered
            // in the container.
            var channelParam = new TypedParameter(typeof (IAuthenticatedSession), channel);
            // The command type is the registration key; an unknown key or a failing constructor
            // both end in the catch below.
            return _scope.ResolveKeyed<ICommandProcessor>(commandType, channelParam);
        }
        catch (Exception ex)
        {
            var serviceResolveException = new ServiceResolveException(
                string.Format("Обработчик веб-сокет команды '{0}' не был зарегистрирован, либо его не удалось создать.", commandType),
                ex);
            ErrorLogger.LogException(serviceResolveException, "Ошибка при получении обработчика веб-сокет команды.");
            throw serviceResolveException;
        }
    }

    public IRequestHandler CreateRequestHandler<T>(T request)
        where T : IRequest
    {
        if (request == null)
        {
            throw new ServiceResolveException("Экземпляр запроса, переданый для создания обработчика, = null");
        }
        // Authenticated requests are resolved by name, taken from their Processing value, against
        // their runtime type. All other requests are resolved by runtime type alone. For example,
        // an AuthenticatedRequest with Processing "x" resolves the registration named "x".
        var gardalorRequest = request as AuthenticatedRequest;
        return gardalorRequest == null
            ? CreateRequestProcessor(request.GetType())
            : CreateRequestProcessor(gardalorRequest.GetType(), gardalorRequest.Processing);
    }

    public IActionCommand OpenChannel(string name)
    {
        if (String.IsNullOrWhiteSpace(name))
        {
            throw new ServiceResolveException("Имя команды, переданой для создания обработчика - пустое или = null");
        }
        try
        {
            // The child scope is not disposed here, which would dispose the handler before use;
            // resolving from _scope would keep every handler until this resolver is disposed. The
            // scope is collected with the handler.
            return _scope.BeginLifetimeScope().ResolveNamed<IActionCommand>(name);
        }
        catch (Exception)
        {
            var serviceResolveException = new ServiceResolveException(string.Format("Обработчик http команды {0} не был зарегистрирован.", name));
            ErrorLogger.LogException(serviceResolveException, "Ошибка при получении обработчика http команды.");
            throw serviceResolveException;
        }
    }

    private IRequestHandler CreateRequestProcessor(Type requestType)
    {
        try
        {
            // The cast sits inside the try, so a registration for the type that does not produce
            // an IRequestHandler is also reported as a ServiceResolveException.
            return (IRequestHandler)_scope.BeginLifetimeScope().Resolve(requestType);
        }
        catch (Exception ex)
        {
            var serviceResolveException = new ServiceResolveException(
                string.Format("Обработчик запроса {0} не был зарегистрирован, либо его не удалось создать.", requestType.FullName),
                ex);
            ErrorLogger.LogException(serviceResolveException, "Ошибка при получении обработчика запроса.");
            throw serviceResolveException;
        }
    }

    private IRequestHandler CreateRequestProcessor(Type requestType, string name)
    {
        try
        {
            // Only a registration made under both this name and this request type matches.
            return (IRequestHandler)_scope.BeginLifetimeScope().ResolveNamed(name, requestType);
        }
        catch (Exception)
        {
            var serviceResolveException = new ServiceResolveException(
                string.Format("Обработчик http запроса {0} не был зарегистрирован.", name));
            ErrorLogger.LogException(serviceResolveException, "Ошибка при получении обработчика http запроса.");
            throw serviceResolveException;
        }
    }

    public void Dispose()
    {
        _scope?.Dispose();
    }
}

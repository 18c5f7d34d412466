using System;
using Gardalor;
using Gardalor.Core;
using Autofac;

/// <summary>
/// Interface designed to extract and create services. Allows you to create service instance contexts in the Autofac library 
/// and manually manage their lifetime: you can start new contexts and get services in these contexts.
/// </summary>
internal class LifetimeScopeResolver : IService, IDisposable, IClientSession
{
	private readonly ILifetimeScope _scope;

	/// <param name="scope">Scope of service lifetime. Must not be null.</param>
	public LifetimeScopeResolver(ILifetimeScope scope)
	{
		if (scope == null)
			throw new System.ArgumentNullException(nameof(scope));
		_scope = scope;
	}

	/// <summary>
	/// The child scope is owned by the new resolver, so the caller must dispose the returned
	/// session.
	/// </summary>
	public IClientSession CreateChild() =>
		new LifetimeScopeResolver(_scope.BeginLifetimeScope());

	public ICommandProcessor ExecuteCommand(Gardalor.ClientServer.WebSockets.CommandType commandType, ISocketSession session)
	{
		try
		{
			// The session is passed as a typed constructor argument, so processors can take
			// ISocketSession without it being registered.
			var parameter = new TypedParameter(typeof(ISocketSession), session) ;
			return _scope.ResolveKeyed<ICommandProcessor>(commandType, parameter);
		}
		catch (System.Exception e)
		{
			var ex = new ServiceResolveException(string.Format("Web Socket Team Processer '{0}'It was not registered, or it could not be created.", commandType), e);
			LogHost.LogException(ex, "Error When receiving a web socket command handler.");
			throw ex;
		}
	}

	public IRequestProcessor2 GetRequestProcessor<TRequest>(TRequest request)
		where TRequest : IServerRequestInfo
	{
		if (request == null)
			throw new ServiceResolveException("Request instance transmitted to create a handler = null");

		// Only ServerInfo2 requests are resolved by their Key as a named service; any other
		// request type is resolved by its runtime type alone.
		var httpRequest = request as ServerInfo2;
		if (httpRequest == null)
			return ResolveRequestProcessor(request.GetType());
		return ResolveNamedRequestProcessor(httpRequest.GetType(), httpRequest.Key);
	}

	public ICommandHandler GetClientConnection(string commandName)
	{
		if (string.IsNullOrWhiteSpace(commandName))
			throw new ServiceResolveException("The command name transferred to create a handler is empty or = NULL");

		try
		{
			// The temporary scope is not disposed here, which would dispose the handler before use;
			// resolving from _scope would keep every handler until this resolver is disposed. The
			// scope is collected with the handler.
			return _scope.BeginLifetimeScope().ResolveNamed<ICommandHandler>(commandName);
		}
		catch (System.Exception e)
		{
			// The original exception is not attached as the inner exception, so its cause appears
			// in neither the log nor the thrown exception.
			var exep = new ServiceResolveException("HTTP handler team " + commandName + " Not registered.");
			LogHost.LogException(exep, "Error when receiving HTTP command handler.");
			throw exep;
		}
	}

	private IRequestProcessor2 ResolveRequestProcessor(System.Type requestType)
	{
		try
		{
			return (IRequestProcessor2) _scope.BeginLifetimeScope().Resolve(requestType);
		}
		catch (System.Exception e)
		{
			var excep = new ServiceResolveException("Request handler " + requestType.FullName + " It was not registered, or it could not be created.", e);
			LogHost.LogException(excep, "Error receiving a request handler.");
			throw excep;
		}
	}

	private IRequestProcessor2 ResolveNamedRequestProcessor(System.Type requestType, string key)
	{
		try
		{
			return (IRequestProcessor2) _scope.BeginLifetimeScope().ResolveNamed(key, requestType);
		}
		catch (System.Exception)
		{
			var excep = new ServiceResolveException("HTTP Request Processor " + key + " Not registered.");
			LogHost.LogException(excep, "Error when receiving an HTTP request handler.");
			throw excep;
		}
	}

	#region Implementation of IDisposable

	public void Dispose() => _scope?.Dispose();

	#endregion
}

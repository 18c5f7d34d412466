using System.Collections.Generic;
using System.Linq;
using Gardalor;

/// <summary>
/// The server's application module: Construct takes the server's services from the container,
/// Run starts them and Release stops them, in reverse order. The server core (ServerCore: the
/// ServerHost on the facades and the HTTP server) is built first, started last and stopped first.
/// </summary>
public class ServerApplicationModule : IApplicationModule
{
	private readonly IMcLogger _logger = LogHost.ApplicationLogger;
	private List<IServerLifecycle> _services = new List<IServerLifecycle>();
	private readonly ServerCore _serverCore = new ServerCore();

	public void Construct(IServiceLocator serviceLocator)
	{
		_serverCore.Construct(serviceLocator);
		_services = serviceLocator.GetServices<IServerLifecycle>().ToList();
		_logger.LogInfo("Server constructed: " + _services.Count + " server service(s).");
	}

	public void Run(IMessageWriter appTerminator)
	{
		foreach (var service in _services)
			service.StartServices();
		_serverCore.Start();
		_logger.LogInfo("Server is running. Type -exit [code] to stop it.");
	}

	public void Release()
	{
		_serverCore.Stop();
		for (var i = _services.Count - 1; i >= 0; i--)
			_services[i].StopServices();
		_logger.LogInfo("Server released.");
	}
}

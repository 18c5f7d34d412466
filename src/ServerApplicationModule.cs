using System.Collections.Generic;
using System.Linq;
using Gardalor;

/// <summary>
/// The server's application module: Construct takes the server's services from the container,
/// Run starts them and Release stops them, in reverse order.
/// </summary>
public class ServerApplicationModule : IApplicationModule
{
	private readonly IMcLogger _logger = LogHost.ApplicationLogger;
	private List<IServerLifecycle> _services = new List<IServerLifecycle>();

	public void Construct(IServiceLocator serviceLocator)
	{
		_services = serviceLocator.GetServices<IServerLifecycle>().ToList();
		_logger.LogInfo("Server constructed: " + _services.Count + " server service(s).");
	}

	public void Run(IMessageWriter appTerminator)
	{
		foreach (var service in _services)
			service.StartServices();
		_logger.LogInfo("Server is running. Type -exit [code] to stop it.");
	}

	public void Release()
	{
		for (var i = _services.Count - 1; i >= 0; i--)
			_services[i].StopServices();
		_logger.LogInfo("Server released.");
	}
}

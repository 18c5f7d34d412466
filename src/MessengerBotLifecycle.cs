using Gardalor;
using Gardalor.Config;

/// <summary>
/// Starts the messenger bot service with the server and stops it at exit, while the config's
/// BotServiceSettings do not disable the integration; a disabled bot stays unconnected, and the
/// messenger actions log that it is not connected.
/// </summary>
internal class MessengerBotLifecycle : IServerLifecycle
{
	private readonly ICommonConfigReader _configReader;
	private readonly Gardalor.IMessengerBotService _botService;

	public MessengerBotLifecycle(ICommonConfigReader configReader, Gardalor.IMessengerBotService botService)
	{
		_configReader = configReader;
		_botService = botService;
	}

	public void StartServices()
	{
		if (!_configReader.GetCommonConfig().IsBotServiceIntegrationActive())
		{
			LogHost.ApplicationLogger.LogInfo("The messenger bot integration is disabled in the config: the bot service is not started.");
			return;
		}
		_botService.StartAsync().Wait();
		LogHost.ApplicationLogger.LogInfo("Messenger bot service started.");
	}

	public void StopServices()
	{
		if (_botService.IsConnected)
			_botService.StopAsync().Wait();
	}
}

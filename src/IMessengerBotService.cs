/*
 * Declares a messenger bot service that starts and stops asynchronously, sends notifications and
 * is told of configuration changes.
 */
using System.Threading.Tasks;

using Gardalor;
using Gardalor.Config;
using Gardalor.MessengerBotIntegration.DataTransferObject;

public interface IMessengerBotService : IService
{
	bool IsStarted { get; }

	Task StartAsync();
	Task StopAsync();
	Task SendNotificationAsync( Notification notification );

	Task NotifyConfigChangedAsync(CommonConfig config);
}

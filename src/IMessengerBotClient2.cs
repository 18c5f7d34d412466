/*
 * Declares a messenger bot client with connection state, asynchronous connect and disconnect, and
 * sending of notifications and common-config changes.
 */
using System.Threading.Tasks;
using Gardalor;
using Gardalor.MessengerBotIntegration.DataTransferObject;

// ReSharper disable once CheckNamespace
// ReSharper disable once InconsistentNaming
public interface IMessengerBotClient2 : IService
{
	bool IsConnected { get;}

	Task ConnectAsync();

	Task DisconnectAsync();

	Task SendNotificationAsync(Notification layoutNotification);

	Task NotifyConfigChangedAsync(Gardalor.Config.CommonConfig config);
}

/*
 * Messenger bot service contract: start and stop, report whether it is connected, send
 * notifications and pass on common configuration changes. Every member except IsConnected is
 * asynchronous.
 */
namespace Gardalor
{
    using Gardalor.Config;
    using Gardalor.MessengerBotIntegration.DataTransferObject;
    using System.Threading.Tasks;

    public interface IMessengerBotService : IService
    {
        bool IsConnected { get; }

        Task NotifyConfigChangedAsync(CommonConfig config);
        Task SendNotificationAsync(Notification notification);
        Task StartAsync();
        Task StopAsync();
    }
}

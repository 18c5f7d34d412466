using Gardalor;
using Gardalor.Config;
using Gardalor.MessengerBotIntegration.DataTransferObject;
using System.Threading.Tasks;

/// <summary>
/// Сервис отправки уведомлений через мессенджеры
/// </summary>
public interface IMessengerBot : IService {
    /// <summary>
    /// Shows whether delivery is running between StartAsync and StopAsync.
    /// </summary>
    bool IsActive { get; }

    /// <summary>
    /// Запускает задачу рассылки сообщений фоновым потоком
    /// </summary>
    Task StartAsync();

    /// <summary>
    /// Returns a Task, so callers can await a full stop before disposing.
    /// </summary>
    Task StopAsync();

    /// <summary>
    /// Уведомить подписчиков о событии
    /// </summary>
    /// <param name="evt"></param>
    Task SendNotificationAsync(Notification evt);

    /// <summary>
    /// Lets the bot react to config changes without a restart.
    /// </summary>
    Task NotifyConfigChangedAsync(CommonConfig config);

}

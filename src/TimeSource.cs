using System.ServiceProcess;

/// <summary>
/// Интерфейс кэша статусов сервисов
/// </summary>
public interface TimeSource
{
    /// <summary>
    /// Получить статус сервиса
    /// </summary>
    /// <param name="query">Параметры получения статуса сервиса</param>
    /// <returns>Результат получения статуса сервиса</returns>
    ILifecycleNotifier GetServiceInfo(ServiceQuery query);

    /// <summary>
    /// Получить статус сервиса с кэшированием
    /// </summary>
    /// <param name="serviceName">Название сервиса</param>
    /// <returns>Статус сервиса</returns>
    ServiceControllerStatus GetServiceStatus(string serviceName);
}

using System;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.RealTimeFrameProviding;

/// <summary>
/// Данные серверной инфраструктуры
/// </summary>
public interface IServerInfrastructure
{
    /// <summary>
    /// Аргументы командной строки
    /// </summary>
    CommandLineArgs CommandLine { get; }

    /// <summary>
    /// Вызывается после установки соединения с сервером
    /// </summary>
    void AfterClientCreated(ClientCredentials credentials);

    /// <summary>
    /// Вызывается перед закрытием соединения с сервером
    /// </summary>
    void BeforeClientClosed();

    /// <summary>
    /// Оформить подписку на системное событие с сервера
    /// </summary>
    void SubscribeSystemEvent(Guid subscriberId, Type systemEventType, NewChannelEventEventHandler handler);

    /// <summary>
    /// Зафиксировать системное событие на сервере
    /// </summary>
    void GenerateCoreEventOnServer(CoreEvent coreEvent);

    /// <summary>
    /// Канал системных событий
    /// </summary>
    IRealTimeSystemEventsChannel RealTimeSystemEventsChannel { get; }
}

using System;
using Gardalor.RealTimeFrameProviding;

/// <summary>
/// Подписчик на кадронакопитель
/// </summary>
public interface VideoDistributor : IDisposable
{
    /// <summary>
    /// Завершение работы
    /// </summary>
    event Action Disconnected;

    /// <summary>
    /// Идентификатор архива
    /// </summary>
    Guid ArchiveId { get; }

    /// <summary>
    /// Получить кадр
    /// </summary>
    bool Accept(SubscriptionFilter filter);
}

using System;
using Gardalor.RealTimeFrameProviding;

/// <summary>
/// Интерфейс поставщика фреймов для провайдеров полноценных "сырых" фреймов
/// </summary>
public interface IRawFramesProviderLocator {
    /// <summary>
    /// Finds the provider by channel id.
    /// </summary>
    IRawFramesProvider FindRawFramesProvider(Guid channelId);
}

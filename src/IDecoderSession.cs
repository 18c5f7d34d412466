using System;

/// <summary>
/// Рассылка событий об изменении параметров декодирования кадра.
/// </summary>
public interface IDecoderSession : IDisposable
{
    /// <summary>
    /// Событие о том, что поменялись параметры декодирования видео.
    /// </summary>
    event Action ParametersChanged;

    /// <summary>
    /// Возвращает оптимальные параметры видео на основе запрашиваемых.
    /// </summary>
    /// <returns>Оптимальные параметры видео.</returns>
    IDecodedVideoParams GetOptimalDecodedVideoParams(IRequestedVideoParams requestedVideoParams);
}

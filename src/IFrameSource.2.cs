using Gardalor.RealTimeFrameProviding;
using System;

/// <summary>
/// Источник кадров.
/// </summary>
public interface IFrameSource
{
    /// <summary>
    /// Возникает при появлении нового кадра.
    /// </summary>
    event Action<RawFrameWrapper> NewFrame;

    /// <summary>
    /// Команда на получение кадров с указанного времени.
    /// </summary>
    void Seek(DateTime time);

    /// <summary>
    /// Starts frame delivery.
    /// </summary>
    void Start();
}

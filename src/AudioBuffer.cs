using System;
using Gardalor.RealTimeFrameProviding;

/// <summary>
/// Декодер аудио и видео RAW кадров
/// </summary>
public interface AudioBuffer : IDisposable
{
    /// <summary>
    /// Декодировать видео кадр
    /// </summary>
    IRgbFrame DecodeVideoFrame(FrameRef fr, bool popData = true);

    /// <summary>
    /// Декодировать звуковой кадр
    /// </summary>
    IAudioData DecodeSoundFrame(FrameRef fr);
}

using Gardalor;
using Gardalor.Sound;
using System;

/// <summary>
/// Аудиокадр
/// </summary>
public interface IAudioFrame : IDisposable, IReferencedData, IFrameInfo {
    /// <summary>
    /// Raw format fields are repeated next to Format, so both should describe the same audio.
    /// </summary>
    int Channels { get; }

    int SampleRate { get; }

    int BitsPerSample { get; }

    /// <summary>
    /// Size of the sample buffer in bytes, separate from Samples.Length.
    /// </summary>
    int BufferSize { get; }

    /// <summary>
    /// Формат
    /// </summary>
    WaveFormat Format { get; }

    /// <summary>
    /// Массив байтов данных
    /// </summary>
    byte[] Samples { get; }

    /// <summary>
    /// Длительность кадра в секундах
    /// </summary>
    double GetDurationSeconds();
}

/*
 * A disposable, reference-tracked audio frame exposing its sample rate, bit depth, channel count,
 * buffer size, wave format, raw bytes and duration.
 */
using Gardalor;
using Gardalor.Sound;
using System;

public interface IAudioStream : IDisposable, IReferencedData, IReferencedFrame
{
    int SampleRate { get; }

    int BitsPerSample { get; }

    int Channels { get; }

    int BufferSize { get; }

    WaveFormat Format { get; }

    byte[] AudioData { get; }

    double GetDuration();
}

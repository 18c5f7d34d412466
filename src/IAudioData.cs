/*
 * Disposable, referenced audio data exposing sample rate, bit depth, channel count, frame count,
 * wave format, raw bytes and a duration in seconds.
 */
using System;
using Gardalor;
using Gardalor.Sound;

public interface IAudioData : IDisposable, IReferencedData, IDataHandle
{
    int SampleRate { get; }

    int BitsPerSample { get; }

    int Channels { get; }

    int FrameCount { get; }

    WaveFormat Format { get; }

    byte[] Data { get; }

    double GetDurationSeconds();
}

/*
 * Disposable, referenced block of audio bytes that carries its wave format, sample layout, frame
 * count and a duration query.
 */
using System;
using Gardalor;
using Gardalor.Sound;

public interface IAudioSamples : IDisposable, IReferencedData, IFrameMetadata
{
    int SampleRate { get; }
    int BitsPerSample { get; }
    int Channels { get; }
    int FrameCount { get; }
    WaveFormat Format { get; }
    byte[] Data { get; }

    double GetDurationSeconds();
}

/*
 * Disposable audio frame exposing sample rate, bit depth, channel count, frame size, wave format,
 * raw bytes and its duration in seconds.
 */
using System;
using Gardalor;
using Gardalor.Sound;

public interface ISoundFrame : IDisposable, IReferencedData, IFrameMetadata
{
    int SampleRate { get; }

    int BitsPerSample { get; }

    int Channels { get; }

    int FrameSize { get; }

    WaveFormat Format { get; }

    byte[] Data { get; }

    double GetDurationSeconds();
}

/*
 * Contract for a disposable decoded audio frame that exposes its raw bytes with sample rate,
 * sample count, channels, bit depth and wave format, plus its duration in seconds.
 */
using System;

using Gardalor;
using Gardalor.Sound;


public interface IAudioBuffer
    : IDisposable,
      IReferencedData,
      IDecodedFrame
{
    int SampleRate { get; }
    int SampleCount { get; }
    int Channels { get; }
    int BitsPerSample { get; }
    WaveFormat Format { get; }

    byte[] Data { get; }

    // in seconds
    double GetDurationSeconds();
}

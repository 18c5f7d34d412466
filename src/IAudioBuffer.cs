/*
 * Describes a disposable, referenced audio buffer with format details, raw bytes and a duration.
 */
using System;
using Gardalor;
using Gardalor.Sound;

public interface IAudioBuffer : IDisposable, IReferencedData, IFrameHeader
{
    int SampleRate { get; }

    int ChannelCount { get; }

    int BitDepth { get; }

    int FrameCount { get; }

    WaveFormat Format { get; }

    byte[] Data { get; }

    double GetDurationSeconds();
}

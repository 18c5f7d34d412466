/*
 * Disposable, referenced audio data exposing format details, raw bytes, and a method returning
 * duration in seconds.
 */
using System;
using Gardalor.Sound;
using Gardalor;

public interface IAudioStream : IDisposable, Gardalor.IReferencedData, IFrameMetadata
{
    int SampleRate { get; }
    int BitsPerSample { get; }
    int Channels { get; }
    int BlockSize { get; }
    WaveFormat Format { get; }
    byte[] Data { get; }
    double GetDurationSeconds();
}

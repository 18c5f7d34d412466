/*
 * Disposable audio helper: gets a sound fragment for a frame reference, converts it to a given
 * format, and resamples an audio chunk at a given rate.
 */
using System;
using Gardalor;
using Gardalor.RealTimeFrameProviding;

public interface ISoundFragmentProvider : IDisposable
{
    IReferencedBytes GetSoundFragment(FrameRef soundFrameRef);
    IReferencedBytes ConvertSoundFragment(FrameRef soundFrameRef, FrameEncodingFormats soundFormat);
    AudioChunk ResampleSoundFragment(AudioChunk chunk, double rate);
}

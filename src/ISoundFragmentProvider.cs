/*
 * Disposable audio helper that reads the sound fragment for a frame reference, converts it to a
 * target encoding format, and scales an audio buffer by a factor.
 */
using Gardalor;
using Gardalor.RealTimeFrameProviding;
using System;

public interface ISoundFragmentProvider : IDisposable
{
    IReferencedBytes GetSoundFragment(FrameRef soundFrameRef);
    IReferencedBytes ConvertSoundFragment(FrameRef soundFrameRef, FrameEncodingFormats soundFormat);
    IAudioBuffer ScaleAudio(IAudioBuffer audioBuffer, double factor);
}

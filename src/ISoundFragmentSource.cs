/*
 * Disposable sound source that fetches a sound fragment, converts it to a target encoding format,
 * or resamples an audio stream by a ratio.
 */
using System;
using Gardalor;
using Gardalor.RealTimeFrameProviding;

public interface ISoundFragmentSource : IDisposable
{
    IReferencedBytes GetSoundFragment(FrameRef soundFrameRef);
    IReferencedBytes ConvertSoundFragment(FrameRef soundFrameRef, FrameEncodingFormats soundFormat);
    IAudioStream ResampleSound(IAudioStream sound, double ratio);
}

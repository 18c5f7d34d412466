/*
 * Disposable sound contract that fetches a sound fragment for a frame reference, converts one to a
 * given encoding format, and resamples an audio buffer by a double rate.
 */
using System;
using Gardalor;
using Gardalor.RealTimeFrameProviding;

public interface ISoundFragmentProvider : IDisposable
{
	IReferencedBytes GetSoundFragment(FrameRef soundFrameRef);
	IReferencedBytes ConvertSoundFragment(FrameRef soundFrameRef, FrameEncodingFormats soundFormat);
	IAudioBuffer ResampleSound(IAudioBuffer buffer, double rate);
}

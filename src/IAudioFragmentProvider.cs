/*
 * Disposable audio helper that fetches a sound fragment by FrameRef, optionally converted to a
 * FrameEncodingFormats value, and returns IAudioSamples with a double volume applied.
 */
using System;
using Gardalor;
using Gardalor.DecodingSystem;
using Gardalor.RealTimeFrameProviding;

public interface IAudioFragmentProvider: IDisposable
{
    IReferencedBytes GetSoundFragment( FrameRef soundFrameRef );
    IReferencedBytes ConvertSoundFragment( FrameRef soundFrameRef, FrameEncodingFormats soundFormat );
    IAudioSamples AdjustVolume( IAudioSamples samples, double volume );
}

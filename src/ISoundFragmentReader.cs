using System;
using Gardalor;
using Gardalor.RealTimeFrameProviding;

public interface ISoundFragmentReader : IDisposable
{
    IReferencedBytes GetSoundFragment(FrameRef soundFrameRef);
    IReferencedBytes ConvertSoundFragment(FrameRef soundFrameRef, FrameEncodingFormats soundFormat);
    IAudioData ResampleSound(IAudioData sound, double rate);
}

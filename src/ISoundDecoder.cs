using System;
using Gardalor;
using Gardalor.RealTimeFrameProviding;

public interface ISoundDecoder : IDisposable
{
    /// <summary>
    /// Returns the fragment in its stored format with no conversion.
    /// </summary>
    IReferencedBytes GetSoundFragment(FrameRef soundFrameRef);

    /// <summary>
    ///     Converts and takes sound fragment according to requested audio quality format from server in background thread
    /// </summary>
    /// <param name="soundFrameRef">requested frame</param>
    /// <param name="soundFormat">requested format</param>
    IReferencedBytes ConvertSoundFragment(FrameRef soundFrameRef, FrameEncodingFormats soundFormat);

    /// <summary>
    /// Takes playbackSpeed into account as well as the volume.
    /// </summary>
    SoundFrameData ApplyVolume(SoundFrameData soundFrame, double playbackSpeed);
}

using System;
using Gardalor;
using Gardalor.RealTimeFrameProviding;

public interface ISoundFragmentProvider : IDisposable
{
    /// <summary> Получить звуковой кадр определённого формата. </summary>
    /// <param name="soundFrameRef"> Ref звукового кадра. </param>
    /// <returns> Фрагмент аудио. </returns>
    IReferencedBytes GetSoundFragment(FrameRef soundFrameRef);

    /// <summary> Конвертировать звуковой кадр из internalFormat в запрошенный. </summary>
    /// <param name="soundFrameRef"> Ref звукового кадра. </param>
    /// <param name="soundFormat"> Желаемый формат. </param>
    /// <returns> Фрагмент аудио. </returns>
    IReferencedBytes ConvertSoundFragment(FrameRef soundFrameRef, FrameEncodingFormats soundFormat);

    /// <summary>
    /// Resamples the audio data over the given number of seconds.
    /// </summary>
    IAudioData ResampleSoundFragment(IAudioData spaceTimeIndex, double exposureSeconds);
}

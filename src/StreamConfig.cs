using Gardalor;

/// <summary>
/// Immutable stream description; by default the format is Jpeg and GPU decoding stays enabled.
/// </summary>
public class StreamConfig
{
    #region Поля

    /// <summary>
    /// Тип потока
    /// </summary>
    public readonly StreamTypes StreamType;

    /// <summary>
    /// Используемый формат видеопотока
    /// </summary>
    public readonly Gardalor.Config.VideoStreamFormats VideoStreamFormat;

    /// <summary>
    /// Отключено ли использование на видеокарте
    /// </summary>
    public readonly bool DisableGpuDecoding;

    #endregion // Поля

    #region Конструкторы

    public StreamConfig(StreamTypes streamType, Gardalor.Config.VideoStreamFormats videoStreamFormat = Gardalor.Config.VideoStreamFormats.Jpeg, bool disableGpuDecoding = false)
    {
        StreamType = streamType;
        VideoStreamFormat = videoStreamFormat;
        DisableGpuDecoding = disableGpuDecoding;
    }
    #endregion // Конструкторы
}

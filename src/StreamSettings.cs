using Gardalor;

/// <summary>
/// Использовать для обеспечения параметров чтения потоков.
/// Потоки могут быть как с сервера, так и из файла.
/// </summary>
/// <remarks>Тип неизменяемый. Потокобезопасный.</remarks>
public class StreamSettings
{
    /// <summary>
    /// Вид получаемого потока (tcp или udp, H.264 или MJPEG)
    /// </summary>
    public readonly StreamTypes StreamKind;

    /// <summary>
    /// Codec of the incoming stream; H.264 when not given.
    /// </summary>
    public readonly Gardalor.Config.VideoStreamFormats VideoStreamFormat;

    /// <summary>
    /// Отключить GPU-декодирование (чтоб не грузить видеокарту, или т.к. вместо h.264 идёт MJPEG, который декодируется средствами процессора)
    /// </summary>
    public readonly bool DisableGpuDecoding;

    /// <summary>
    /// Disabling GPU decoding defaults to false, so the GPU path is used unless turned off.
    /// </summary>
    public StreamSettings(StreamTypes streamType, Gardalor.Config.VideoStreamFormats videoStreamFormat = Gardalor.Config.VideoStreamFormats.H264, bool disableGpuDecoding = false)
    {
        StreamKind = streamType;
        VideoStreamFormat = videoStreamFormat;
        DisableGpuDecoding = disableGpuDecoding;
    }
}

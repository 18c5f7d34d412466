using Gardalor.RealTimeFrameProviding;

/// <summary>
/// Интерфейс записи кадров в архив
/// </summary>
public interface IArchiveFrameWriter
{
    /// <summary>
    /// Открыт ли архив для записи
    /// </summary>
    bool IsOpen();

    /// <summary>
    /// Записать кадры в архив
    /// </summary>
    bool WriteFramesToArchive(RawFrameWrapper[] frames);
}

using System.Collections.Generic;

/// <summary>
/// Реестр масок видеокамеры
/// </summary>
public interface ITrackRegistry
{
    /// <summary>
    /// Инициализация данных из контракта
    /// </summary>
    void UpdateTracks(List<TrackInfo> tracks);

    /// <summary>
    /// Получить данные для изменения масок
    /// </summary>
    TrackSlot GetTrackAt(System.DateTime time);

    /// <summary>
    /// Получение масок
    /// </summary>
    TrackCollection GetTrackStore();
}

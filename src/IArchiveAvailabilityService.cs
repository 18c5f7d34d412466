using Gardalor;
using System;

/// <summary>
/// Провайдер сведений об архиве устройств.
/// </summary>
public interface IArchiveAvailabilityService : IService
{
    /// <summary>
    /// Есть ли архив у устройства.
    /// </summary>
    /// <param name="guid">ID устройства.</param>
    bool HasArchive(Guid guid);

    /// <summary>
    /// Получить расписание.
    /// </summary>
    /// <param name="guid">ID устройства.</param>
    IScheduleItem GetSchedule(Guid guid);

    /// <summary>
    /// Доступно ли устройство.
    /// </summary>
    /// <param name="guid">ID устройства.</param>
    bool IsAvailable(Guid guid);

    /// <summary>
    /// Ведется ли запись с устройства.
    /// </summary>
    /// <param name="guid">ID устройства.</param>
    bool IsRecording(Guid guid);
}

using System;
using Gardalor.Config;

/// <summary>
/// Запись о расписании
/// </summary>
internal interface IScheduleEntry
{
    /// <summary>
    /// Вес расписания
    /// </summary>
    int Weight { get; }

    /// <summary>
    /// Запись активна по расписанию
    /// </summary>
    bool IsSheduled(DateTime utcTime, SelectedStatus status);
}

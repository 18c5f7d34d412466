using System;

public interface ITimeRangeChecker
{
    /// <summary> Попадает ли дата в диапазон. </summary>
    /// <param name="dateTime">Дата.</param>
    /// <param name="start">Начало диапазона.</param>
    /// <param name="shiftMinutes">Сдвиг в минутах.</param>
    /// <returns>Истина, если дата попадает в диапазон.</returns>
    bool IsWithinRange(DateTime dateTime, DateTime start, double shiftMinutes);
    /// <summary>
    /// The day of the week is a plain int here, not a DayOfWeek value.
    /// </summary>
    bool IsWithinThreshold(int dayOfWeek, double shiftMinutes);
}

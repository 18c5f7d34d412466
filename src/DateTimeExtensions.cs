using System;

/// <summary>
/// Расширения для работы с DateTime значениями
/// </summary>
public static partial class DateTimeExtensions
{
    // Методы добавления интервалов ко времени без выброса исключения из-за переполнения DateTime

    public static DateTime AddTimeSpanClamped(this DateTime date, TimeSpan timeSpan)
    {
        // Clamps to DateTime.MinValue or MaxValue instead of throwing when the sum leaves the
        // DateTime range.
        var ticks = timeSpan.Ticks;
        if (ticks > 0)
        {
            // The check subtracts from MaxValue rather than adding to date.Ticks, so it cannot
            // overflow long.
            if (DateTime.MaxValue.Ticks - date.Ticks < ticks)
            {
                return DateTime.MaxValue;
            }
        }
        else
        {
            // This addition cannot overflow: date.Ticks is never negative and ticks is zero or
            // below.
            if (date.Ticks + ticks < DateTime.MinValue.Ticks)
            {
                return DateTime.MinValue;
            }
        }

        // The sum is known to be in range here, so Add does not throw.
        return date.Add(timeSpan);
    }

    /// <summary>
    /// Безопасно прибавить к дате определенное количество миллисекунд
    /// </summary>
    /// <param name="date">Дата, к которой добавляется количество миллисекунд</param>
    /// <param name="milliseconds">Количество миллисекунд для добавления</param>
    public static DateTime AddMillisecondsClamped(this DateTime date, double milliseconds)
    {
        // TimeSpan.FromMilliseconds still throws for NaN or values outside the TimeSpan range;
        // only the DateTime overflow is clamped. The same holds for the other Add*Clamped
        // overloads.
        var timeSpan = TimeSpan.FromMilliseconds(milliseconds);
        return date.AddTimeSpanClamped(timeSpan);
    }

    /// <summary>
    /// Безопасно прибавить к дате определенное количество секунд
    /// </summary>
    /// <param name="date">Дата, к которой добавляется количество секунд</param>
    /// <param name="seconds">Количество секунд для добавления</param>
    public static DateTime AddSecondsClamped(this DateTime date, double seconds)
    {
        var timeSpan = TimeSpan.FromSeconds(seconds);
        return date.AddTimeSpanClamped(timeSpan);
    }

    /// <summary>
    /// Безопасно прибавить к дате определенное количество минут
    /// </summary>
    /// <param name="date">Дата, к которой добавляется количество минут</param>
    /// <param name="minutes">Количество минут для добавления</param>
    public static DateTime AddMinutesClamped(this DateTime date, double minutes)
    {
        var timeSpan = TimeSpan.FromMinutes(minutes);
        return date.AddTimeSpanClamped(timeSpan);
    }

    /// <summary>
    /// Безопасно прибавить к дате определенное количество часов
    /// </summary>
    /// <param name="date">Дата, к которой добавляется количество часов</param>
    /// <param name="hours">Количество часов для добавления</param>
    public static DateTime AddHoursClamped(this DateTime date, double hours)
    {
        var timeSpan = TimeSpan.FromHours(hours);
        return date.AddTimeSpanClamped(timeSpan);
    }

    /// <summary>
    /// Безопасно прибавить к дате определенное количество дней
    /// </summary>
    /// <param name="date">Дата, к которой добавляется количество дней</param>
    /// <param name="days">Количество дней для добавления</param>
    public static DateTime AddDaysClamped(this DateTime date, double days)
    {
        var timeSpan = TimeSpan.FromDays(days);
        return date.AddTimeSpanClamped(timeSpan);
    }
}

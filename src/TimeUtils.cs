using System;

/// <summary>
/// Helpers for timeouts measured either on Environment.TickCount or between two DateTime values,
/// plus min/max of optional dates.
/// </summary>
public static class TimeUtils {
    #region DoubleCheck - GetMaxDateTime(5)

    /// <summary>
    /// One day inside the DateTime range, so adding or subtracting up to a day from these cannot
    /// throw.
    /// </summary>
    public static DateTime SafeMinDate = DateTime.MinValue.AddDays(1.0);
    public static DateTime SafeMaxDate = DateTime.MaxValue.AddDays(-1.0);

    /// <summary> Получить положительную разницу между двумя интервалами (b - a) в мс </summary>
    public static double MillisecondsBetween(DateTime a, DateTime b) {
        // Subtraction is symmetric once Abs is applied, so argument order does not matter: 10:00
        // and 10:02 give 120000 either way.
        var timeDif = (b - a).TotalMilliseconds;
        return Math.Abs(timeDif);
    }

    /// <summary> Сколько миллисекунд назад было время (относительно DateTime.UtcNow) </summary>
    public static double MillisecondsSinceUtc(DateTime time) {
        return MillisecondsBetween(time, DateTime.UtcNow);
    }

    /// <summary> Возвращает, истек ли интервал timeoutMs, отсчитанный от startTime, относительно текущего времени Environment.TickCount </summary>
    public static bool IsTimeOver(int startTime, double timeoutMs) {
        int nowTickCount = Environment.TickCount;
        // Int subtraction wraps, so the difference stays correct across the TickCount wrap from
        // int.MaxValue to int.MinValue, as long as the real gap is under about 24.8 days.
        int timeDif = nowTickCount - startTime;
        // A negative difference (start in the future, or a gap over about 24.8 days) is treated as
        // expired rather than as still waiting.
        return timeDif > timeoutMs || timeDif < 0;
    }

    /// <summary> Возвращает, истек ли интервал timeoutMs, отсчитанный от startTime, относительно текущего времени Environment.TickCount
    /// Тем же вызовом, если интервал был истечен, он инициализирует startTime. </summary>
    public static bool RestartIfTimeOver(ref int startTime, double timeoutMs) {
        int nowTickCount = Environment.TickCount;
        int timeDif = nowTickCount - startTime;
        // Strictly greater: with timeoutMs 1000 and exactly 1000 ms elapsed this is still false;
        // RestartIfTimeOrEqual fires at equality.
        bool isTimeOver = timeDif > timeoutMs || timeDif < 0;
        if (isTimeOver) {
            startTime = nowTickCount;
        }
        return isTimeOver;
    }

    /// <summary> Возвращает, истек ли интервал timeoutMs, отсчитанный от startTime, относительно текущего времени Environment.TickCount
    /// Тем же вызовом, если интервал был истечен, он инициализирует startTime.
    /// Если startTime не задан, он инициализируется и возвращается defaultValue. </summary>
    public static bool RestartIfTimeOver(ref int? startTime, double timeoutMs, bool defaultValue = false) {
        // The first call only starts the clock; the caller chooses through defaultValue whether
        // that first call counts as expired.
        if (startTime == null) {
            startTime = Environment.TickCount;
            return defaultValue;
        }
        int nowTickCount = Environment.TickCount;
        int timeDif = nowTickCount - startTime.Value;
        bool isTimeOver = timeDif > timeoutMs || timeDif < 0;
        if (isTimeOver) {
            startTime = nowTickCount;
        }
        return isTimeOver;
    }

    /// <summary>
    /// Проверяет, истекло ли время startTicks+timeout (включая равенство). 
    /// Если истекло, перезапускает startTicks текущим значением тиков.
    /// </summary>
    /// <param name="startTicks"></param>
    /// <param name="timeout"> мс </param>
    /// <returns> была ли перезапущена startTicks </returns>
    public static bool RestartIfTimeOrEqual(ref int startTicks, double timeout) {
        int nowTickCount = Environment.TickCount;
        int timeDif = nowTickCount - startTicks;
        // Unlike RestartIfTimeOver this fires at exactly timeout ms, so with timeout 0 it fires on
        // every call.
        bool isTimeOver = timeDif >= timeout || timeDif < 0;
        if (isTimeOver) {
            startTicks = nowTickCount;
        }
        return isTimeOver;
    }

    /// <summary>
    /// Сравнивает, не превышает ли timeoutMs текущее значение тиков (Environment.TickCount) относительно timestamp
    /// </summary>
    /// <remarks> alias для !IsTimeOver(timestamp, timeoutMs) </remarks>
    /// <param name="timestamp"></param>
    /// <param name="timeoutMs"></param>
    /// <returns> рузультат </returns>
    public static bool IsWithinTickWindow(int timestamp, double timeoutMs) {
        int nowTickCount = Environment.TickCount;
        int timeDif = nowTickCount - timestamp;
        // Exact negation of IsTimeOver: exactly timeoutMs elapsed counts as outside the window.
        return timeDif < timeoutMs && !(timeDif < 0);
    }

    /// <summary> Проверяет истечение интервала таймаута между двумя DateTime.
    /// Отрицательная разница считается истечением, если negativeIsOver </summary>
    /// <param name="now"></param>
    /// <param name="timestamp"></param>
    /// <param name="timeoutMs"></param>
    /// <param name="negativeIsOver"></param>
    /// <returns></returns>
    public static bool IsTimeOver(DateTime now, DateTime timestamp, double timeoutMs, bool negativeIsOver = true) {
        try {
            // Exceptions are logged and the result defaults to true, so a failing comparison reads
            // as expired.
            double timeDif = (now - timestamp).TotalMilliseconds;
            // && binds tighter than ||, so negativeIsOver only affects the negative case.
            return timeDif > timeoutMs || negativeIsOver && timeDif < 0;
        } catch(Exception ex) {
            LogHost.LogException(ex, "IsTimeOver for DateTime");
        }
        return true;
    }

    /// <summary> Проверяет истечение интервала таймаута между двумя DateTime.
    /// Отрицательная разница также считается истечением. 
    /// Если интервал был истечен, перезапускает timestamp за текущее время </summary>
    /// <param name="now"></param>
    /// <param name="timestamp"></param>
    /// <param name="timeoutMs"></param>
    /// <returns></returns>
    public static bool RestartIfTimeOver(DateTime now, ref DateTime timestamp, double timeoutMs) {
        // Starts as true, so if the subtraction throws the timestamp is still reset to now.
        bool isTimeOver = true;
        try {
            double timeDif = (now - timestamp).TotalMilliseconds;
            isTimeOver = timeDif > timeoutMs || timeDif < 0;
        } catch(Exception ex) {
            LogHost.LogException(ex, "IsTimeOver for DateTime");
        }
        if (isTimeOver) {
            timestamp = now;
        }
        return isTimeOver;
    }

    /// <summary>
    /// Возращает минимальную дату, игнорирую null. Если обе null, возвращает null.
    /// </summary>
    /// <param name="date1"></param>
    /// <param name="date2"></param>
    /// <returns></returns>
    public static DateTime? MinNullableDate(DateTime? date1, DateTime? date2) {
        // Null is skipped rather than treated as smallest; when both dates are equal date2 is
        // returned.
        if (date2 == null) {
            return date1;
        } else if(date1 == null) {
            return date2;
        } else if (date1.Value < date2.Value) {
            return date1;
        }
        return date2;
    }

    /// <summary>
    /// Возращает максимальную дату, игнорирую null. Если обе null, возвращает null.
    /// </summary>
    /// <param name="date1"></param>
    /// <param name="date2"></param>
    /// <returns></returns>
    public static DateTime? MaxNullableDate(DateTime? date1, DateTime? date2) {
        // Same null rules as MinNullableDate; on equal dates date2 wins.
        if (date2 == null) {
            return date1;
        } else if (date1 == null) {
            return date2;
        } else if (date1.Value > date2.Value) {
            return date1;
        }
        return date2;
    }

    #endregion DoubleCheck - GetMaxDateTime(5)
}

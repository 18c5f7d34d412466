/*
 * Adds time spans to DateTime values, saturating at MinValue and MaxValue instead of overflowing,
 * with unit wrappers that all funnel through AddTimeSpanClamped. Also holds a continued-fraction
 * approximation and a power-of-two test.
 */
using System;

public static class DateTimeExtensions2 {
    public static DateTime AddTimeSpanClamped(this DateTime time, TimeSpan span) {
        long ticks = span.Ticks;
        // The bound is tested before adding, so time + span can never overflow. For example, MaxValue
        // minus one day, plus two days, returns MaxValue.
        if (ticks > 0) {
            if (DateTime.MaxValue.Ticks - time.Ticks < ticks) return DateTime.MaxValue;
        }
        else if (DateTime.MinValue.Ticks - time.Ticks > ticks) return DateTime.MinValue;

        // On the negative side, MinValue plus one day minus two days returns MinValue; a zero span
        // always reaches here because MinValue.Ticks is zero.
        return time + span;
    }

    public static DateTime AddMillisecondsClamped(this DateTime time, double milliseconds) {
        // TimeSpan.FromMilliseconds throws for NaN or values beyond the TimeSpan range before any
        // clamping, and the other wrappers behave the same way.
        TimeSpan span = TimeSpan.FromMilliseconds(milliseconds);
        return AddTimeSpanClamped(time, span);
    }

    public static DateTime AddSecondsClamped(this DateTime time, double seconds) {
        TimeSpan span = TimeSpan.FromSeconds(seconds);
        return AddTimeSpanClamped(time, span);
    }

    public static DateTime AddMinutesClamped(this DateTime time, double minutes) {
        TimeSpan span = TimeSpan.FromMinutes(minutes);
        return AddTimeSpanClamped(time, span);
    }

    public static DateTime AddHoursClamped(this DateTime time, double hours) {
        TimeSpan span = TimeSpan.FromHours(hours);
        return AddTimeSpanClamped(time, span);
    }

    public static DateTime AddDaysClamped(this DateTime time, double days) {
        TimeSpan span = TimeSpan.FromDays(days);
        return AddTimeSpanClamped(time, span);
    }

    /// <summary>
    /// Нахождение цепных дробей
    /// </summary>
    public static void ApproximateFraction(double value, long maxInt, out double num, out double denom) {
        // Rows hold the last two numerators and denominators of the convergents, seeded 1,0 and
        // 0,1, and the loop runs while the next denominator fits maxInt. For 3.25 and maxInt 100,
        // pass one gives 3/1, the remainder 0.25 makes value 4, and pass two gives 13/4. The zero
        // remainder then breaks, so num is 13 and denom is 4.
        var exps = new long[,] { {1, 0 }, { 0, 1} };

        while (exps[1, 0] * (long)value + exps[1, 1] <= maxInt)
        {
            long nextVal = exps[0, 0] * (long) value + exps[0, 1];
            exps[0, 1] = exps[0, 0];
            exps[0, 0] = nextVal;

            nextVal = exps[1, 0] * (long)value + exps[1, 1];
            exps[1, 1] = exps[1, 0];
            exps[1, 0] = nextVal;

            if (Math.Abs(value - (long) value) < 1e-300) break;

            value = 1 / (value - (long) value);

            if (value > Int32.MaxValue) break;
        }


        num = exps[0, 0];
        denom = exps[1, 0];
    }

    /// <summary>
    /// Проверяет, является ли длина входного массива степенью 2
    /// </summary>
    /// <param name="x">Длина массива</param>
    /// <returns>Если выполняется условие x=2^n</returns>
    public static bool IsPowerOfTwo(uint x) {
        if (x == 0) return false;

        // x & (x - 1) clears the lowest set bit: 8 & 7 is 0, so true; 6 & 5 is 4, so false. Zero
        // is excluded first because 0 & uint.MaxValue is also 0.
        return (x & (x - 1)) == 0;
    }
}

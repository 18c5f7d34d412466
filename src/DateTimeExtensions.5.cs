using System;
using System.Runtime.CompilerServices;

public static partial class DateTimeExtensions
{
    // This implementation returns MaxValue/MinValue if the actual result is
    // greater/lesser than the max/min.
    public static DateTime AddTimeSpanSafe(this DateTime dt, TimeSpan ts) {
        // All calculations are the same for positive/negative periods,
        // except min/max value - take care about it!
        long ticks = ts.Ticks;
        // Zero ticks go to the else branch, where the check cannot fire, so dt is returned
        // unchanged.
        if(ticks > 0) {
            // Subtracts from MaxValue instead of adding to dt so the comparison itself cannot
            // overflow.
            if(DateTime.MaxValue.Ticks - ticks < dt.Ticks) {
                return DateTime.MaxValue;
            }
        } else {
            // Adding a negative tick count to a non-negative dt.Ticks stays within long range, so
            // this check is sound.
            if(dt.Ticks + ticks < DateTime.MinValue.Ticks) {
                return DateTime.MinValue;
            }
        }

        return dt + ts;
    }

    /// <summary>Returns a new DateTime that adds the specified number of milliseconds to the value of this instance.</summary>
    /// <returns>An object whose value is the sum of the date and time represented by this instance and the number of milliseconds represented by value.</returns>
    /// <param name="milliseconds">A number of whole and fractional milliseconds. The value parameter can be negative or positive.</param>
    public static DateTime AddMillisecondsSafe(this DateTime dt, double milliseconds) {
        // TimeSpan.FromMilliseconds still throws for values beyond the TimeSpan range, before any
        // clamping happens.
        TimeSpan interval = TimeSpan.FromMilliseconds(milliseconds);
        return DateTimeExtensions.AddTimeSpanSafe(dt, interval);
    }

    /// <summary>Returns a new DateTime that adds the specified number of seconds to the value of this instance.</summary>
    /// <returns>An object whose value is the sum of the date and time represented by this instance and the number of seconds represented by value.</returns>
    /// <param name="seconds">A number of whole and fractional seconds. The value parameter can be negative or positive.</param>
    public static DateTime AddSecondsSafe(this DateTime dt, double seconds) {
        TimeSpan interval = TimeSpan.FromSeconds(seconds);
        return DateTimeExtensions.AddTimeSpanSafe(dt, interval);
    }

    /// <summary>Returns a new DateTime that adds the specified number of minutes to the value of this instance.</summary>
    /// <returns>An object whose value is the sum of the date and time represented by this instance and the number of minutes represented by value.</returns>
    /// <param name="minutes">A number of whole and fractional Minutes. The value parameter can be negative or positive.</param>
    public static DateTime AddMinutesSafe(this DateTime dt, double minutes) {
        TimeSpan interval = TimeSpan.FromMinutes(minutes);
        return DateTimeExtensions.AddTimeSpanSafe(dt, interval);
    }

    /// <summary>Returns a new DateTime that adds the specified number of hours to the value of this instance.</summary>
    /// <returns>An object whose value is the sum of the date and time represented by this instance and the number of hours represented by value.</returns>
    /// <param name="hours">A number of whole and fractional Hours. The value parameter can be negative or positive.</param>
    public static DateTime AddHoursSafe(this DateTime dt, double hours) {
        TimeSpan interval = TimeSpan.FromHours(hours);
        return DateTimeExtensions.AddTimeSpanSafe(dt, interval);
    }

    /// <summary>Returns a new DateTime that adds the specified number of days to the value of this instance.</summary>
    /// <returns>An object whose value is the sum of the date and time represented by this instance and the number of days represented by value.</returns>
    /// <param name="days">A number of whole and fractional Days. The value parameter can be negative or positive.</param>
    public static DateTime AddDaysSafe(this DateTime dt, double days) {
        TimeSpan interval = TimeSpan.FromDays(days);
        return DateTimeExtensions.AddTimeSpanSafe(dt, interval);
    }

    /// <summary>
    /// Continued-fraction expansion of x with denominators capped at N; for x = 0.75 and N = 10 it
    /// gives 3/4.
    /// </summary>
    public static void ComputeBestRationalApproximation(double x, long N, out double num, out double den) {
        long[,] m = new long[2, 2];

        // Starts from the identity matrix: column 0 holds the latest convergent, column 1 the
        // previous one.
        m[0, 0] = m[1, 1] = 1;
        m[0, 1] = m[1, 0] = 0;

        // Stops before the next convergent's denominator would exceed N.
        while(m[1, 0] * (long)x + m[1, 1] <= N) {
            long ff = (long)x;
            long t = m[0, 0] * ff + m[0, 1];
            m[0, 1] = m[0, 0];
            m[0, 0] = t;
            t = m[1, 0] * ff + m[1, 1];
            m[1, 1] = m[1, 0];
            m[1, 0] = t;
            // A remainder near zero means x was rational and the expansion is complete.
            if(Math.Abs(x - ff) < 1e-300) {
                break;
            }

            x = 1.0 / (x - ff);
            // A huge reciprocal means the remainder is negligible; going on would overflow the
            // long cast.
            if(x > (double)0x7FFFFFFF) {
                break;
            }
        }

        num = m[0, 0];
        den = m[1, 0];
    }

    public static bool IsPowerOfTwo(uint num) {
        // A power of two has one set bit, so clearing the lowest set bit leaves zero; zero is
        // excluded explicitly.
        return num != 0 && (num & (num - 1)) == 0;
    }
}

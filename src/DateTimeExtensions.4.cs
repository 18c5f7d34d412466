using System;

public static partial class DateTimeExtensions
{
    /// <summary>
    /// Adds timeSpan and returns MaxValue or MinValue instead of throwing when the sum would fall
    /// outside the DateTime range. For example, DateTime.MaxValue.AddClamped(TimeSpan.FromDays(1))
    /// returns MaxValue.
    /// </summary>
    public static DateTime AddClamped(this DateTime dateTime, TimeSpan timeSpan)
    {
        long totalTicks = timeSpan.Ticks;

        if (totalTicks > 0)
        {
            // The span is compared with the remaining room in ticks rather than adding it to
            // dateTime, so the range check itself cannot overflow.
            if (totalTicks > DateTime.MaxValue.Ticks - dateTime.Ticks)
            {
                return DateTime.MaxValue;
            }

        }
        else
        {
            // A zero span lands here. Then the check never holds, and the plain
            // Add runs.
            if (totalTicks < DateTime.MinValue.Ticks - dateTime.Ticks)
            {
                return DateTime.MinValue;
            }
        }

        return dateTime.Add(timeSpan);
    }

    /// <summary>
    /// The From* conversions used by these wrappers can still throw for values beyond the TimeSpan
    /// range before any clamping is reached.
    /// </summary>
    public static DateTime AddMillisecondsClamped(this DateTime dateTime, double milliseconds)
    {
        TimeSpan ts = TimeSpan.FromMilliseconds(milliseconds);
        return AddClamped(dateTime, ts);
    }

    public static DateTime AddSecondsClamped(this DateTime dateTime, double seconds)
    {
        TimeSpan ts = TimeSpan.FromSeconds(seconds);
        return AddClamped(dateTime, ts);
    }

    public static DateTime AddMinutesClamped(this DateTime dateTime, double minutes)
    {
        TimeSpan ts = TimeSpan.FromMinutes(minutes);
        return AddClamped(dateTime, ts);
    }

    public static DateTime AddHoursClamped(this DateTime dateTime, double hours)
    {
        TimeSpan ts = TimeSpan.FromHours(hours);
        return AddClamped(dateTime, ts);
    }

    public static DateTime AddDaysClamped(this DateTime dateTime, double days)
    {
        TimeSpan ts = TimeSpan.FromDays(days);
        return AddClamped(dateTime, ts);
    }

    /// <summary>
    /// Приближение числа x рациональной дробью со знаменателем не больше y.
    /// </summary>
    /// <param name="x">Приближаемое число.</param>
    /// <param name="y">Максимальный знаменатель.</param>
    /// <param name="num">Числитель результата.</param>
    /// <param name="denom">Знаменатель результата.</param>
    public static void ComputeRationalApproximation(double x, long y,
                                   out double num, out double denom)
    
    {
        // A holds the last two continued-fraction convergents: row 0 holds numerators and row 1
        // holds denominators. The start values 1/0 and 0/1 are the standard seeds.
        long[,] A = new long[2, 2];
        long i;
        A[1, 1] = A[0, 0] = 1;
        A[0, 1] = A[1, 0] = 0;

        // Stops before the next denominator would exceed y. Example with x = 0.5 and y = 10: the
        // first step gives 0/1, then x becomes 2, and the next step gives 1/2.
        while (A[1, 0] * (i = (long) x) + A[1, 1] <= y)
        {
            long temp = A[0, 0] * i + A[0, 1];
            A[0, 1] = A[0, 0];
            A[0, 0] = temp;

            temp = A[1, 0] * i + A[1, 1];
            A[1, 1] = A[1, 0];
            A[1, 0] = temp;

            // x is an exact integer at this point, so the expansion has ended. Going on would
            // divide by zero.
            if ((Math.Abs(x - i) < 1e-300))
                break;

            x = 1 / (x - i);
            
            // Stops when the next partial quotient would not fit the cast to long comfortably.
            if (x > Int32.MaxValue)
            {
                break;
            }
        }

        num = A[0, 0];
        denom = A[1, 0];
    }

    /// <summary>
    /// Проверить, что переданное значение является степенью двойки.
    /// </summary>
    /// <param name="value">Число для проверки.</param>
    /// <returns>true, если число является степенью двойки, имеет смысл выполнять побитовые операции; false в противном случае.</returns>
    public static bool IsPowerOfTwo(uint value)
    {
        // Zero is excluded explicitly because 0 & (0 - 1) is also 0.
        if (value == 0) return false;

        // Истина для 1, 2, 4, 8, 16, 32, 64 и т.д.
        // Ложь для 3, 5, 6, 7, 9, 10 и т.д.
        return (value & (value - 1)) == 0;
    }
}

/*
 * Approximates x by a fraction num/denom built from continued-fraction convergents, stopping once
 * the next denominator would exceed precision.
 */
using System;

public static partial class DateTimeExtensions
{
    public static void ContinuedFractionApproximation(double x, long precision, out double num, out double denom)
    {
        long[,] a = new long[2, 2];
        a[0, 0] = a[1, 1] = 1;
        a[0, 1] = a[1, 0] = 0;

        // Row 0 holds the last two numerators and row 1 the last two denominators, so this
        // predicts the next denominator. Example: 0.75 with precision 10 gives 3/4.
        while (a[1, 0] * (long)x + a[1, 1] <= precision)
        {
            long t = a[0, 0] * (long)x + a[0, 1];
            a[0, 1] = a[0, 0];
            a[0, 0] = t;

            t = a[1, 0] * (long)x + a[1, 1];
            a[1, 1] = a[1, 0];
            a[1, 0] = t;

            if (Math.Abs(x - (long)x) < 1e-300)
                break;

            x = 1 / (x - (long)x);

            if (x > 0x7FFFFFFF)
                break;
        }

        num = a[0, 0];
        denom = a[1, 0];
    }
}

/*
 * Computes a discrete Fourier transform with a recursive radix-2 split, and reorders its output so
 * that the zero frequency sits in the middle.
 */
using System;
using System.Numerics;

/// <summary>
/// БФП
/// </summary>
public class FourierTransform
{
    /// <summary>
    /// Returns e^(-2πik/n). Multiples of n return exactly 1, which avoids rounding error; k=1 and
    /// n=4 give an angle of -π/2, about (0, -1).
    /// </summary>
    private static Complex Twiddle(int k, int n)
    {
        if (k % n == 0)
        {
            return 1;
        }

        var angle = -2.0 * Math.PI * k / n;
        return new Complex(Math.Cos(angle), Math.Sin(angle));
    }


    /// <summary>
    /// Splits the input into even and odd indices, transforms each half and combines them in
    /// butterflies. The length must be a power of two and at least 2.
    /// </summary>
    public static Complex[] Transform(Complex[] input)
    {
        var n = input.Length;
        Complex[] result;

        if (n == 2)
        {
            result = new Complex[2];
            result[0] = input[0] + input[1];
            result[1] = input[0] - input[1];
        }
        else
        {
            var b0 = new Complex[n / 2];
            var b1 = new Complex[n / 2];

            for (int i = 0; i < n / 2; i++)
            {
                b0[i] = input[2 * i];
                b1[i] = input[2 * i + 1];
            }

            var x0 = Transform(b0);
            var x1 = Transform(b1);

            result = new Complex[n];
            for (int k = 0; k < n / 2; k++)
            {
                result[k] = x0[k] + Twiddle(k, n) * x1[k];
                result[k + n / 2] = x0[k] - Twiddle(k, n) * x1[k];
            }
        }

        return result;
    }


    /// <summary>
    /// Swaps the two halves of an even-length spectrum, so for n=4, [a,b,c,d] becomes [c,d,a,b].
    /// </summary>
    public static Complex[] Shift(Complex[] input)
    {
        var n = input.Length;
        var result = new Complex[n];

        for (int i = 0; i < n / 2; i++)
        {
            result[i] = input[n / 2 + i];
            result[n / 2 + i] = input[i];
        }

        return result;
    }
}

/*
 * Computes a radix-2 fast Fourier transform by recursion, and swaps the halves of a spectrum. Fft
 * splits the input into even and odd samples, transforms each half, then combines the halves with
 * twiddle factors from w. The input length must be a power of two and at least 2.
 */
using System;
using System.Numerics;

namespace ActiveDirectoryAuthentication
{
    /// <summary>
    /// Класс построения быстрого преобразования Фурье
    /// </summary>
    public class FftCalculator
    {
        /// <summary>
        /// Returns e^(-2πik/N). When k is a multiple of N it returns exactly 1. Example: k=1, N=4
        /// gives th=-π/2, so about (0, -1).
        /// </summary>
        static Complex w(int k, int N)
        {
            if (k % N == 0) return 1;
            double th = -2 * Math.PI * k / N;
            return new Complex(Math.Cos(th), Math.Sin(th));
        }

        public static Complex[] Fft(Complex[] x)
        {
            int n = x.Length;
            if (n == 2)
            {
                Complex[] X = new Complex[2];

                X[0] = x[0] + x[1];
                X[1] = x[0] - x[1];

                return X;
            }
            else
            {
                Complex[] G = new Complex[n / 2];
                Complex[] H = new Complex[n / 2];

                for (int l = 0; l < n / 2; l++)
                {
                    G[l] = x[2 * l];
                    H[l] = x[2 * l + 1];
                }

                Complex[] g = Fft(G);
                Complex[] h = Fft(H);

                Complex[] X = new Complex[n];

                for (int k = 0; k < n / 2; k++)
                {
                    // Butterfly step: X[k] and X[k+n/2] share the twiddle term and differ only in
                    // its sign.
                    X[k] = g[k] + w(k, n) * h[k];
                    X[k + n / 2] = g[k] - w(k, n) * h[k];

                }

                return X;
            }
        }

        public static Complex[] FftShift(Complex[] data)
        {
            int len = data.Length;

            Complex[] x = new Complex[len];
            // Swaps the two halves for even lengths, for example [a,b,c,d] becomes [c,d,a,b],
            // moving the zero-frequency term to the middle.
            for (int i = 0; i < len / 2; i++)
            {
                x[i] = data[len / 2 + i];
                x[len / 2 + i] = data[i];
            }
            return x;
        }
    }
}

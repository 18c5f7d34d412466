/*
 * Computes a discrete Fourier transform by recursive radix-2 decimation in time, and can swap the
 * two halves of the result so the zero-frequency bin moves to the centre.
 */
using System;
using System.Numerics;

public class FastFourierTransform
    {
        /// <summary>
        /// Returns e^(-2πik/n), and gives exactly 1 when k is a multiple of n; for example, n=4 and
        /// k=1 give t=-π/2, about (0,-1).
        /// </summary>
        private static Complex TwiddleFactor(int k, int n)
        {
            if (k % n == 0)
            {
                return (Complex) 1;
            }

            double t = -2.0*Math.PI*k/n;
            return new Complex(Math.Cos(t), Math.Sin(t));
        }

        /// <summary>
        /// The input length must be a power of two and at least 2, since each level halves it until
        /// the two-point base case.
        /// </summary>
        public static Complex[] Transform(Complex[] input)
        {
            Complex[] c;
            int n = input.Length;

            if (n == 2)
            {
                c = new Complex[2];
                c[0] = input[0] + input[1];
                c[1] = input[0] - input[1];
            }
            else
            {
                var evenComplex = new Complex[n/2];
                var oddComplex = new Complex[n/2];

                for (int i = 0; i < n/2; i++)
                {
                    evenComplex[i] = input[2*i];
                    oddComplex[i] = input[2*i + 1];
                }

                var evenComplexResult = Transform(evenComplex);
                var oddComplexResult = Transform(oddComplex);

                c = new Complex[n];
                for (int i = 0; i < n/2; i++)
                {
                    // Butterfly: bin i and bin i+n/2 share the same even and odd sub-results and
                    // use the twiddle with opposite signs.
                    c[i] = evenComplexResult[i] + TwiddleFactor(i, n)*oddComplexResult[i];
                    c[i + n/2] = evenComplexResult[i] - TwiddleFactor(i, n)*oddComplexResult[i];
                }
            }

            return c;
        }

        /// <summary>
        /// For an even length, [a,b,c,d] becomes [c,d,a,b].
        /// </summary>
        public static Complex[] SwapHalves(Complex[] input)
        {
            int n = input.Length;
            var c = new Complex[n];

            for (int i = 0; i < n/2; i++)
            {
                c[i] = input[n/2 + i];
                c[n/2 + i] = input[i];
            }

            return c;
        }
    }

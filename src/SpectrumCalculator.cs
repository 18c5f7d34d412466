/*
 * Turns real samples into a magnitude spectrum. It runs FourierTransform.Transform, so the input
 * length must be a power of two of at least 2, and it divides each magnitude by the bin count.
 * Four samples of 1 give [1, 0, 0, 0].
 */
using System.Numerics;

/// <summary>
/// БПФ
/// </summary>
public static class SpectrumCalculator
{
    public static double[] ComputeMagnitudeSpectrum(double[] values)
    {
        Complex[] compArray = new Complex[values.Length];
        for (int i = 0; i < values.Length; i++)
        {
            Complex complex = new Complex(values[i], 0.0);
            compArray[i] = complex;
        }
        Complex[] complexArray2 = FourierTransform.Transform(compArray);
        double[] numArray = new double[complexArray2.Length];
        for (int j = 0; j < complexArray2.Length; j++)
        {
            numArray[j] = complexArray2[j].Magnitude / complexArray2.Length;
        }
        return numArray;
    }
}

/*
 * Turns real samples into a magnitude spectrum with FastFourierTransform, so the sample count must
 * be a power of two and at least 2.
 */
using System.Numerics;
using log4net;

public static class SpectrumAnalyzer
{
    public static double[] ComputeMagnitudeSpectrum(double[] samples)
    {
        var data = new Complex[samples.Length];

        for (int index = 0; index < samples.Length; index++)
        {
            var value = samples[index];
            var complex = new Complex(value, 0);
            data[index] = complex;
        }

        var dftResult = FastFourierTransform.Transform(data);
        var spectr = new double[dftResult.Length];

        for (int i = 0; i < dftResult.Length; i++)
        {
            // Each magnitude is divided by the number of bins.
            spectr[i] = dftResult[i].Magnitude/dftResult.Length;
        }

        return spectr;
    }
}

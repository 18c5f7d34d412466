/*
 * Immutable value holding a mean, its deviation and the number of samples behind them.
 */
namespace ActiveDirectoryAuthentication
{
    public struct Measurement
    {
        public readonly double Mean;

        public readonly double Deviation;

        public readonly int SampleCount;

        public Measurement(double mean, double deviation, int sampleCount)
        {
            Mean = mean;
            Deviation = deviation;
            SampleCount = sampleCount;
        }
    }
}

/// <summary>
/// Checks whether a name is supported and filters an array of samples.
/// </summary>
public interface ISignalProcessor
{
    bool IsSupported(string name);
    double[] ApplyFilter(double[] samples);
}

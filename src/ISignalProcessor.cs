/// <summary>
/// Checks whether a format is supported and filters an array of samples into a new array.
/// </summary>
public interface ISignalProcessor
{
	bool IsSupportedFormat(string format);

	double[] ApplyFilter(double[] samples);
}

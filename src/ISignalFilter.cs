/// <summary>
/// Filter that reports which formats it supports and maps a double sample array to another.
/// </summary>
public interface ISignalFilter
{
    bool IsSupportedFormat(string format);
    double[] ApplyFilter(double[] samples);
}

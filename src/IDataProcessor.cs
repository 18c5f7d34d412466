/// <summary>
/// Processor that reports whether it supports a given name and maps an array of doubles to a new
/// array.
/// </summary>
public interface IDataProcessor
{
    bool IsSupported(string name);
    double[] Process(double[] values);
}

/// <summary>
/// Reports whether it supports a name, and maps an array of doubles to another array.
/// </summary>
public interface ISignalProcessor
{
    bool IsSupported(string name);
    double[] Transform(double[] values);
}

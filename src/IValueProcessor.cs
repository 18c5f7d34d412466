/// <summary>
/// Reports whether a named format is supported and transforms an array of doubles into another
/// array.
/// </summary>
public interface IValueProcessor
{
    bool IsSupportedFormat(string format);

    double[] Transform(double[] values);
}

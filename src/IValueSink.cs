/// <summary>
/// Receives a single integer value through one setter method.
/// </summary>
public interface IValueSink
{
    void SetValue(int value);
}

/// <summary>
/// Receiver that accepts a single integer value through SetValue.
/// </summary>
public interface IIntValueSink
{
    void SetValue(int value);
}

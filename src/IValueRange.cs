/// <summary>
/// Exposes a minimum and a maximum as read-only long values.
/// </summary>
public interface IValueRange
{
    long MinValue { get; }
    long MaxValue { get; }
}

/// <summary>
/// Pairs a validity flag with a timestamp.
/// </summary>
public interface ITimestamped
{
    bool IsValid { get; }
    System.DateTime Timestamp { get; }
}

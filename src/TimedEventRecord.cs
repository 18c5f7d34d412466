/// <summary>
/// Value record of an event: timestamp, duration, special flag and source id.
/// </summary>
public struct TimedEventRecord
{
    public System.DateTime Timestamp;
    public double Duration;
    public bool IsSpecial;
    public System.Guid SourceId;
}

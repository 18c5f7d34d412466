/*
 * Timestamped double value with a validity flag and the Guid of its source.
 */
using System;

public struct TimedSample
{
    public DateTime Timestamp;
    public double Value;
    public bool IsValid;
    public Guid SourceId;
}

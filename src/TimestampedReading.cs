/*
 * A value type holding a capture time, a score, a validity flag and a source id.
 */
using System;

public struct TimestampedReading
{
    public DateTime CapturedAt;
    public double Score;
    public bool IsValid;
    public Guid SourceId;
}

using System;

/// <summary>
/// A time interval, e.g. a stretch of archive or the span to export. Intervals are told apart by Id.
/// TimeFrom and TimeTo are the export code's names for Start and End.
/// </summary>
public class TimeInterval
{
    public Guid Id { get; set; }

    public DateTime Start { get; set; }

    public DateTime End { get; set; }

    public DateTime TimeFrom
    {
        get { return Start; }
    }

    public DateTime TimeTo
    {
        get { return End; }
    }
}

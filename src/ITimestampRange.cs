using System;

public interface ITimestampRange
{
    /// <summary>
    /// Both bounds are given as tick counts, not DateTime values.
    /// </summary>
    Int64 StartTicks { get; }
    Int64 EndTicks { get; }
}

/*
 * Plain mutable value type grouping a timestamp, a double value, an enabled flag and a Guid
 * identifier.
 */
using System;

public struct FrameTimingInfo
{
    public DateTime Timestamp;

    public double Value;

    public bool IsEnabled;

    public Guid Identifier;
}

/*
 * Holds an optional first and last timestamp; either may be unset.
 */
using System;

public class TimeRange
{
	public DateTime? FirstTimestamp;
	public DateTime? LastTimestamp;
}

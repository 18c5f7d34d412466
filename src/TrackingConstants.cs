/*
 * Shared tuning values for tracking: compile-time constants, timeouts, and a few mutable statics
 * that can be changed at run time for every user of the class.
 */
using System;

public static class TrackingConstants {
	public const int MaxIterationCount = 100;
	public const int MaxSampleCount = 10000;
	public const int MinPartCount = 10;
	public const double HalfWeight = 0.5;
	public const double MatchThreshold = 0.12;
	public const double LowerBoundOffset = -0.5;
	public const double LowerBoundOffsetStrict = -0.6;
	public const int MaxClusterSlots = 8;
	public const double UnitScale = 1.0;
	public const double OverlapFactor = 1.1;
	public const double DefaultPartSize = 0.1;
	public const double SizeTolerance = 0.16;

	/// <summary>
	/// These are plain static fields, not const or readonly, so any code can change them for the
	/// whole process.
	/// </summary>
	public static double SmoothingRate = 0.1;
	public static double ExpansionCoefficient = 4.0;
	public static double ScaleFactor = 3.0;

	public static TimeSpan ShortTimeout = TimeSpan.FromMilliseconds(2000);
	public static readonly TimeSpan LongTimeout = TimeSpan.FromMinutes(2);
	public static readonly TimeSpan MediumTimeout = TimeSpan.FromSeconds(4);
	public static readonly double BufferSize = 256;
	/// <summary>
	/// Static initializers run in the order written, so MediumTimeout is already set and
	/// RetryTimeout gets 4 seconds.
	/// </summary>
	public static readonly TimeSpan RetryTimeout = MediumTimeout;
	public static readonly TimeSpan PollInterval = TimeSpan.FromSeconds(1);
	public static TimeSpan ReconnectDelay = TimeSpan.FromMilliseconds(500);
}

/*
 * Log sink that takes timestamps and messages through separate calls.
 */
using System;

public interface ITimestampedLogSink {
	void WriteTimestamp (DateTime timestamp);
	void WriteMessage (string message);
}

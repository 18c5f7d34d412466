/*
 * Logs the enqueue and dequeue timestamps of successive frames and marks a freeze when either gap
 * since the previous call exceeds 65 ms, uppercasing the side that exceeded. The first call only
 * records the times.
 */
using System;
internal class FreezeDetector
{
	static DateTime _previousEnqueueTime = DateTime.MinValue;
	static DateTime _previousDequeueTime = DateTime.MinValue;

	public static void LogFrameTiming(DateTime enqueueTime, DateTime? dequeueTime)
	{
		if (_previousDequeueTime != DateTime.MinValue)
		{
			var dequeueTs = (dequeueTime.Value - _previousDequeueTime).TotalMilliseconds;
			var enqueueTs = (enqueueTime - _previousEnqueueTime).TotalMilliseconds;

			ErrorLogger.For("!!!_delayBuffer_enqeue").LogInfo($"DateTime.ParseExact('{enqueueTime:yyyy.MM.dd HH:mm:ss.fff}', 'yyyy/MM/dd HH:mm:ss.fff', CultureInfo.InvariantCulture),");

			// Example: a previous dequeue at 00:01.000 and a current one at 00:01.080 give 80 ms,
			// so a freeze is logged with DEQUEUE uppercase; enqueue stays lowercase unless its own
			// gap also exceeds 65 ms.
			if (dequeueTs > 65)
			{
				if (enqueueTs > 65)
					ErrorLogger.For("!!!_delayBuffer_enqeue").LogInfo($"----- FREEZE DETECTED (>65ms): " + $"ENQUEUE: {enqueueTime:mm:ss.fff}, DEQUEUE: {dequeueTime.Value:mm:ss.fff}");
				else
					ErrorLogger.For("!!!_delayBuffer_enqeue").LogInfo($"----- FREEZE DETECTED (>65ms): " + $"enqueue: {enqueueTime:mm:ss.fff}, DEQUEUE: {dequeueTime.Value:mm:ss.fff}");
			}
			else
				if (enqueueTs > 65)
					ErrorLogger.For("!!!_delayBuffer_enqeue").LogInfo($"----- FREEZE DETECTED (>65ms): " + $"ENQUEUE: {enqueueTime:mm:ss.fff}, dequeue: {dequeueTime.Value:mm:ss.fff}");
				else
					ErrorLogger.For("!!!_delayBuffer_enqeue").LogInfo($"enqueue: {enqueueTime:mm:ss.fff}, dequeue: {dequeueTime.Value:mm:ss.fff}");

		}
		_previousEnqueueTime = enqueueTime;
		_previousDequeueTime = dequeueTime.Value;
	}
}

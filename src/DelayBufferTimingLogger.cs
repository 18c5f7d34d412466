/*
 * Keeps the last enqueue and dequeue times in static fields shared by every caller. Each call
 * after the first logs the pair and flags a freeze when either gap since the previous call exceeds
 * 65 ms. The pair is also appended to a text file as a DateTime.ParseExact expression, ignoring IO
 * and access errors.
 */
using System;

internal class DelayBufferTimingLogger
{
    private static DateTime _lastEnqueueTime = DateTime.MinValue;
    private static DateTime _lastDequeueTime = DateTime.MinValue;
    public static void LogEnqueueDequeueTiming(DateTime enqueuTime, DateTime? dequeueTime)
    {
        // The first call only records the times, since there is no earlier pair to measure from.
        // dequeueTime must have a value here, or .Value throws.
        if (_lastDequeueTime != DateTime.MinValue)
        {
            double dequeTimeDelta = (dequeueTime.Value - _lastDequeueTime).TotalMilliseconds;
            double enqTimeDelta = (enqueuTime - _lastEnqueueTime).TotalMilliseconds;

            try
            {
                System.IO.File.AppendAllText(@"c:\1.txt", "DateTime.ParseExact('" + enqueuTime.ToString("yyyy.MM.dd HH:mm:ss.fff") + "', 'yyyy/MM/dd HH:mm:ss.fff', CultureInfo.InvariantCulture),\n");
            }
            catch (System.IO.IOException) { }
            catch (UnauthorizedAccessException) { }
            // The side whose gap exceeded 65 ms is written in upper case. For example, a previous
            // dequeue at 00:01.000 and this one at 00:01.080 give an 80 ms gap, so DEQUEUE is
            // capitalised.
            if (dequeTimeDelta > 65)
            {
                if (enqTimeDelta > 65)
                    LogHost.GetLogger2("!!!_delayBuffer_enqeue").
                        LogInfo("----- FREEZE DETECTED (>65ms): ENQUEUE: " + enqueuTime.ToString("mm:ss.fff") + ", DEQUEUE: " + dequeueTime.Value.ToString("mm:ss.fff"));
                else
                    LogHost.GetLogger2("!!!_delayBuffer_enqeue").
                        LogInfo("----- FREEZE DETECTED (>65ms): enqueue: " + enqueuTime.ToString("mm:ss.fff") + ", DEQUEUE: " + dequeueTime.Value.ToString("mm:ss.fff"));
            }
            else
            {
                if (enqTimeDelta > 65)
                    LogHost.GetLogger2("!!!_delayBuffer_enqeue").
                        LogInfo("----- FREEZE DETECTED (>65ms): ENQUEUE: " + enqueuTime.ToString("mm:ss.fff") + ", dequeue: " + dequeueTime.Value.ToString("mm:ss.fff"));
                else
                    LogHost.GetLogger2("!!!_delayBuffer_enqeue").
                         LogInfo("enqueue: " + enqueuTime.ToString("mm:ss.fff") + ", dequeue: " + dequeueTime.Value.ToString("mm:ss.fff"));

            }
        }
        _lastEnqueueTime = enqueuTime;
        _lastDequeueTime = dequeueTime.Value;
    }
}

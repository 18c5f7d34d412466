/*
 * Debug-only timing trace for enqueue and dequeue times. Calls disappear unless DEBUG is defined.
 * Each call compares the new enqueue and dequeue times with those stored by the previous call and
 * logs both gaps. A gap over 65 ms is flagged by upper-casing its label. The first call only
 * stores times, using DateTime.MinValue as the "no previous call" marker.
 */
using System;
using System.Diagnostics;

/// <summary>
/// Сделано исключительно для отладки
/// </summary>
internal class DelayBufferTracer
{
    private static DateTime VisitStartTime = DateTime.MinValue;
    private static DateTime PreviousEnqueueTime = DateTime.MinValue;
    /// <summary>
    /// Conditional removes the call sites, not the body, in builds without DEBUG.
    /// </summary>
    [Conditional("DEBUG")]
    public static void TraceEnqueueDequeue(DateTime enqueueTimePoint, DateTime? dequeueTimePoint)
    {
        if (PreviousEnqueueTime != DateTime.MinValue)
        {
                // These are gaps between consecutive calls. Example: previous enqueue 00.000 and
                // dequeue 00.020, current enqueue 00.100 and dequeue 00.050 give an enqueue gap of
                // 100 ms and a dequeue gap of 30 ms, so the "ENQUEUE ... dequeue" branch runs.
                double timeToDequeue = (dequeueTimePoint.Value - PreviousEnqueueTime).TotalMilliseconds;
                double timeToEnqueue = (enqueueTimePoint - VisitStartTime).TotalMilliseconds;
                try
                {
                    // Each enqueue time is appended to a local text file; IO and access errors are
                    // swallowed so tracing never fails the caller.
                    System.IO.File.AppendAllText(@"c:\1.txt", 
                        string.Format("DateTime.ParseExact('{0}', 'yyyy/MM/dd HH:mm:ss.fff', CultureInfo.InvariantCulture),\n", enqueueTimePoint.ToString("yyyy.MM.dd HH:mm:ss.fff")));
                }
                catch (System.IO.IOException) { }
                catch (UnauthorizedAccessException) { }
                if (timeToDequeue > 65)
                {
                    if (timeToEnqueue > 65)
                    {
                        LogHost.GetLogger2("!!!_delayBuffer_enqeue").LogInfo("----- FREEZE DETECTED (>65ms): " +
                                                                           string.Format("ENQUEUE: {0}, DEQUEUE: {1}", enqueueTimePoint.ToString("mm:ss.fff"),
                                                                               dequeueTimePoint.Value.ToString("mm:ss.fff")));
                    }
                    else
                    {
                        LogHost.GetLogger2("!!!_delayBuffer_enqeue").LogInfo("----- FREEZE DETECTED (>65ms): " +
                                                                           string.Format("enqueue: {0}, DEQUEUE: {1}", enqueueTimePoint.ToString("mm:ss.fff"),
                                                                               dequeueTimePoint.Value.ToString("mm:ss.fff")));
                    }
                }
                else if (timeToEnqueue > 65)
                {
                    LogHost.GetLogger2("!!!_delayBuffer_enqeue").LogInfo("----- FREEZE DETECTED (>65ms): " +
                                                                       string.Format("ENQUEUE: {0}, dequeue: {1}", enqueueTimePoint.ToString("mm:ss.fff"),
                                                                           dequeueTimePoint.Value.ToString("mm:ss.fff")));
                }
                else
                {
                    LogHost.GetLogger2("!!!_delayBuffer_enqeue").LogInfo(string.Format("enqueue: {0}, dequeue: {1}", enqueueTimePoint.ToString("mm:ss.fff"),
                        dequeueTimePoint.Value.ToString("mm:ss.fff")));
                }
        }
        // PreviousEnqueueTime actually stores the dequeue time, and VisitStartTime stores the
        // enqueue time, for the next call.
        VisitStartTime = enqueueTimePoint;
        PreviousEnqueueTime = dequeueTimePoint.Value;
    }
}

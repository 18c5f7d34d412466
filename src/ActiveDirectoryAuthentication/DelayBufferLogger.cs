/*
 * Logs the timing of paired enqueue and dequeue events and flags a gap above 65 ms since the
 * previous pair as a freeze. The previous times live in static fields shared by all callers, with
 * no locking. The first call only records times. Each later call computes both gaps, appends a
 * line to a fixed file, and writes one of four debug messages, uppercasing ENQUEUE or DEQUEUE for
 * whichever gap exceeded 65 ms.
 */
namespace ActiveDirectoryAuthentication {
    using System;
    using System.IO;

    internal class DelayBufferLogger {
        private static DateTime lastEnqueueTime = DateTime.MinValue;
        private static DateTime lastDequeueTime = DateTime.MinValue;

        public static void LogEnqueueDequeue(DateTime enqueueTime, DateTime? dequeueTime) {
            // On the first call lastDequeueTime is still MinValue, so nothing is logged and the
            // times are only stored.
            if (lastDequeueTime != DateTime.MinValue) {
                // dequeueTime.Value throws InvalidOperationException when null, here and at the
                // end, so callers must pass a value.
                double dequeueDelta = (dequeueTime.Value - lastDequeueTime).TotalMilliseconds;
                // For example, a previous enqueue at 00:00.000 and this one at 00:00.080 give 80,
                // which is above 65.
                double enqueueDelta = (enqueueTime - lastEnqueueTime).TotalMilliseconds;
                try {
                    // Any IOException or UnauthorizedAccessException from the file write is
                    // swallowed, so the debug message below is still written.
                    File.AppendAllText(@"c:\1.txt", "DateTime.ParseExact('" + enqueueTime.ToString("yyyy.MM.dd HH:mm:ss.fff") + "', 'yyyy/MM/dd HH:mm:ss.fff', CultureInfo.InvariantCulture),\n");
                }
                catch (IOException) { }
                catch (UnauthorizedAccessException) { }
                // For example, a dequeue gap of 100 ms with an enqueue gap of 30 ms selects the
                // message with uppercase DEQUEUE and lowercase enqueue.
                if (dequeueDelta > 65) {
                    if (enqueueDelta > 65)
                        ErrorLogger.GetLogger("!!!_delayBuffer_enqeue").LogDebug("----- FREEZE DETECTED (>65ms): ENQUEUE: " + enqueueTime.ToString("mm:ss.fff") + ", DEQUEUE: " + dequeueTime.Value.ToString("mm:ss.fff"));
                    else
                        ErrorLogger.GetLogger("!!!_delayBuffer_enqeue").LogDebug("----- FREEZE DETECTED (>65ms): enqueue: " + enqueueTime.ToString("mm:ss.fff") + ", DEQUEUE: " + dequeueTime.Value.ToString("mm:ss.fff"));
                }
                else if (enqueueDelta > 65)
                    ErrorLogger.GetLogger("!!!_delayBuffer_enqeue").LogDebug("----- FREEZE DETECTED (>65ms): ENQUEUE: " + enqueueTime.ToString("mm:ss.fff") + ", dequeue: " + dequeueTime.Value.ToString("mm:ss.fff"));
                else
                    ErrorLogger.GetLogger("!!!_delayBuffer_enqeue").LogDebug("enqueue: " + enqueueTime.ToString("mm:ss.fff") + ", dequeue: " + dequeueTime.Value.ToString("mm:ss.fff"));
            }
            // These are stored on every call, including the first, so the next call has a
            // baseline.
            lastEnqueueTime = enqueueTime;
            lastDequeueTime = dequeueTime.Value;
        }
    }
}

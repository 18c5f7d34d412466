/*
 * Counts video frames and accumulates the time between them, treating any interval over one second
 * as a gap. AddFrame updates the time totals through UpdateTimes, and it updates the frame and
 * whole-gap counters through Interlocked calls. Reset clears only those two counters, leaving the
 * time totals and the last timestamp in place.
 */
namespace ActiveDirectoryAuthentication
{
    using System;

    using Gardalor;
    using Gardalor.RealTimeFrameProviding;

    public class FrameRateCounter
    {
        /// <summary>
        /// Null until the first video frame, which only records its timestamp and adds no time.
        /// </summary>
        private DateTime? _lastTimeStamp;

        private double _gapSeconds;

        private double _elapsedSeconds;

        private int _frameCount;

        private int _wholeGapSeconds;

        public double TotalSeconds()
        {
            return _gapSeconds;
        }

        public double ActiveSeconds()
        {
            return _elapsedSeconds;
        }

        public void AddFrame(RawFrameWrapper frame)
        {
            // Non-video frames neither advance the timestamp nor count as frames.
            if (!frame.IsVideoFrame())
            {
                return;
            }

            var gapSeconds = 0d;
            UpdateTimes(frame, ref _lastTimeStamp, ref _elapsedSeconds, ref _gapSeconds, ref gapSeconds);

            System.Threading.Interlocked.Increment(ref _frameCount);

            // Convert.ToInt32 rounds to the nearest integer, with halves going to even: a 3.2 s
            // gap adds 3, a 1.6 s gap adds 2, and a 2.5 s gap adds 2.
            var wholeGapSeconds = gapSeconds > 1 ? Convert.ToInt32(gapSeconds) : 0;
            if (wholeGapSeconds > 0)
            {
                System.Threading.Interlocked.Add(ref _wholeGapSeconds, wholeGapSeconds);
            }
        }

        public int GetFrameCount()
        {
            // CompareExchange with equal values serves as an atomic read.
            return System.Threading.Interlocked.CompareExchange(ref _frameCount, 0, 0);
        }

        public int GetWholeSeconds()
        {
            return System.Threading.Interlocked.CompareExchange(ref _wholeGapSeconds, 0, 0);
        }

        public void Reset()
        {
            System.Threading.Interlocked.Exchange(ref _frameCount, 0);
            System.Threading.Interlocked.Exchange(ref _wholeGapSeconds, 0);
        }

        private static void UpdateTimes(RawFrameWrapper frame, ref DateTime? lastTimeStamp, ref double elapsedSeconds, ref double gapSeconds, ref double lastGap)
        {
            var nullable = lastTimeStamp;
            DateTime timeStamp = frame.TimeStamp;
            lastTimeStamp = timeStamp;
            if (!nullable.HasValue)
            {
                return;
            }

            // Example: frames at 10.0 s and 13.2 s add 3.2 to the elapsed total and, being over
            // one second, to the gap total as well. An interval of exactly 1 s counts only as
            // elapsed time.
            var totalSeconds = (timeStamp - nullable.Value).TotalSeconds;
            elapsedSeconds += totalSeconds;
            if (!(totalSeconds > 1))
            {
                return;
            }

            gapSeconds += totalSeconds;
            lastGap = totalSeconds;
        }
    }
}

/*
 * Turns incoming frame timestamps into a smoothed, steadily advancing timeline. The first frame is
 * returned unchanged and anchors two running duration sums, one over real timestamps and one over
 * corrected ones. For each later frame the rate helper yields an average interval, the real sum
 * grows, and the balance calculator picks a step that pulls the corrected sum back toward the real
 * one. The corrected time advances by that step and feeds its own sum, so every result builds on
 * the previous call and calls must arrive in frame order.
 */
using System;

namespace Gardalor.Util
{
    public class FlowTimeCorrector
    {
        /// <summary>
        /// True until the first CorrecTime call, which only seeds state; the duration trackers and
        /// corrected time are unset before it.
        /// </summary>
        private bool _waitFirstFrame;
        private DateTime? _hlsCorrectedUtc;
        private FlowTotalDuration _realFlowTotalDuration;
        private FlowTotalDuration _correctedFlowTotalDuration;
        private readonly FlowFpsHelper _fpsReal;
        private readonly FlowDurationsBalanceCalculator _flowDurationsBalanceCalculator;

        public FlowTimeCorrector(double meanFps)
        {
            _flowDurationsBalanceCalculator = new FlowDurationsBalanceCalculator();
            _fpsReal = new FlowFpsHelper(meanFps);
            _waitFirstFrame = true;
        }

        public DateTime CorrecTime(DateTime frameTime)
        {
            if (_waitFirstFrame)
            {
                _waitFirstFrame = false;
                _fpsReal.AddTime(frameTime);
                _realFlowTotalDuration = new FlowTotalDuration(frameTime);
                _hlsCorrectedUtc = frameTime;
                _correctedFlowTotalDuration = new FlowTotalDuration(_hlsCorrectedUtc.Value);

                return _hlsCorrectedUtc.Value;
            }
            _fpsReal.AddTime(frameTime);
            var avgFramesIntervalMs = _fpsReal.GetAvgFramesIntervalMs();
            _realFlowTotalDuration.Add(frameTime, avgFramesIntervalMs);
            var additionMs = _flowDurationsBalanceCalculator.CalculateAdditionForCorrectedMs(
                _realFlowTotalDuration.DurationMs(),
                _correctedFlowTotalDuration.DurationMs(), 
                avgFramesIntervalMs);

            // The step is always positive: the rate helper caps the rate at 30 fps, so the
            // interval is at least about 33 ms and the step at least about 17 ms, and corrected
            // times strictly increase.
            _hlsCorrectedUtc = _hlsCorrectedUtc + TimeSpan.FromMilliseconds(additionMs);
            _correctedFlowTotalDuration.Add(_hlsCorrectedUtc.Value, avgFramesIntervalMs);
            
            return _hlsCorrectedUtc.Value;
        }

        private class FlowDurationsBalanceCalculator
        {
            private const double MaximumBalanceMs = 10000;
            private const double MinumumBalanceMs = -10000;

            public double CalculateAdditionForCorrectedMs(double realTotalDurationMs, double correctedTotalDurationMs, double avgFramesIntervalMs)
            {
                //вычисление применяется по истечению Х секунд от включения видео (не сразу)
                if (realTotalDurationMs < 2000)
                    return avgFramesIntervalMs;

                // A positive balance means the corrected timeline lags the real one, so steps
                // lengthen; a negative one shortens them. The balance is clamped to ±10000 ms.
                var balanceMs = realTotalDurationMs - correctedTotalDurationMs;
                var balanceMsBound = Math.Min(MaximumBalanceMs, Math.Max(balanceMs, MinumumBalanceMs));
                // Half the interval, so the step ranges from 0.5x to 1.5x the average.
                var avgFramesIntervalMsHalf = avgFramesIntervalMs / 2;
                var maxAvgFramesIntervalMs = avgFramesIntervalMs + avgFramesIntervalMsHalf;
                var minAvgFramesIntervalMs = avgFramesIntervalMs - avgFramesIntervalMsHalf;

                // Linear map of the bounded balance onto 0.5–1.5 intervals: with a 40 ms interval,
                // -10000 ms gives 20 ms, 0 gives 40 ms, +5000 gives 20 + 40 × 15000 / 20000 = 50
                // ms, and +10000 or more gives 60 ms.
                return minAvgFramesIntervalMs + (maxAvgFramesIntervalMs - minAvgFramesIntervalMs) * (balanceMsBound - MinumumBalanceMs) / (MaximumBalanceMs - MinumumBalanceMs);
            }
        }

        private class FlowFpsHelper
        {
            private const double MinFps = 1;
            private const double MaxFps = 30;
            private const double MilisecondsInSecond = 1000;

            private readonly double _minFps;
            private readonly double _maxFps;
            private readonly double _meanFps;
            private readonly DateTimeFlowStatistics _timeFlowStatistics;

            public FlowFpsHelper(double meanFps, double minFps = MinFps, double maxFps = MaxFps)
            {
                _minFps = minFps;
                _maxFps = maxFps;
                _meanFps = meanFps;
                // Averages over a 5000 ms window split into 5 portions, with nothing skipped at
                // start.
                _timeFlowStatistics = new DateTimeFlowStatistics(5000, 5, 0);
            }

            public void AddTime(DateTime dateTime)
            {
                _timeFlowStatistics.Add(dateTime);
            }

            public double GetAvgFramesIntervalMs()
            {
                var avgFps = GetNormalizedAvgFps();

                return MilisecondsInSecond / avgFps;
            }

            private double GetNormalizedAvgFps()
            {
                var avgFps = _timeFlowStatistics.Avg;

                // Avg is treated as a mean frame interval in milliseconds and inverted into a
                // rate; when it is not positive the mean rate given to the constructor is used.
                // The rate is then clamped, e.g. an Avg of 20 ms gives 50 fps, cut to 30.
                var fps = (avgFps > 0) ? MilisecondsInSecond / avgFps : _meanFps;
                var normalizedMin = Math.Min(fps, _maxFps);
                return Math.Max(normalizedMin, _minFps);
            }
        }

        private class FlowTotalDuration
        {
            private const int MaxAllowedDistanceBetweanFrameMs = 3000;
            private DateTime _previousFrameUtc;
            private double _sumAllDurationsMs;

            public FlowTotalDuration(DateTime firstFrameUtc)
            {
                _previousFrameUtc = firstFrameUtc;
                _sumAllDurationsMs = 0;
            }

            public void Add(DateTime frameTimeUtc, double avgFramesIntervalMs)
            {
                double durMs;
                var dur = frameTimeUtc - _previousFrameUtc;
                // Duration() makes a backward jump count by its size, so the sum never shrinks.
                dur = dur.Duration();
                durMs = dur.TotalMilliseconds;

                _previousFrameUtc = frameTimeUtc;

                // Gaps of 3000 ms or more, such as a stall or a clock jump, count as one average
                // interval instead of their real length.
                _sumAllDurationsMs += durMs >= MaxAllowedDistanceBetweanFrameMs ? avgFramesIntervalMs : durMs;
            }

            public double DurationMs()
            {
                return _sumAllDurationsMs;
            }
        }
    }
}

/*
 * Keeps a double-valued flow statistic whose capacity tracks the measured arrival rate, so it
 * spans about a fixed time window rather than a fixed count. Each add first fires BeforeAdd, which
 * stamps the arrival time and may resize the base MaxElementsCount.
 */
using System;

namespace Gardalor.Util
{
    public class DoubleByPeriodFlowStatistics : DoubleFlowStatistics
    {
        private readonly double _analyseWindowMs;
        private readonly double _defaultAvgFps;
        private double _avgFps;
        private readonly DateTimeFlowStatistics _fpsStatistic;

        public DoubleByPeriodFlowStatistics(double analyseWindowMs = 5000, double defaultAvgFps = 25, int analysePortions = 5, int skipFirstMs = 0)
            : base(CalcMaxElementsCount(analyseWindowMs, defaultAvgFps), analysePortions, skipFirstMs)
        {
            _analyseWindowMs = analyseWindowMs;
            _defaultAvgFps = defaultAvgFps;
            BeforeAdd += OnBeforeAdd;

            _fpsStatistic = new DateTimeFlowStatistics(analyseWindowMs, analysePortions, skipFirstMs);
        }

        /// <summary>
        /// Turns a window and a rate into a count: 5000 ms at 25 fps is 5000 / 40 = 125 elements;
        /// 0.2 fps would give 1, raised to the floor of 2.
        /// </summary>
        private static int CalcMaxElementsCount(double analyseWindowMs, double fps)
        {
            var elementsCount = (int)Math.Round(analyseWindowMs / (1000 / fps));
            if (elementsCount < 2)
            {
                elementsCount = 2;
            }

            return elementsCount;
        }

        private void OnBeforeAdd(double d)
        {
            _fpsStatistic.Add(DateTime.UtcNow);
            // Until the time statistic reports itself current for the whole window, the default
            // rate is used instead of the measured one.
            _avgFps = _fpsStatistic.IsStatisticsActual((int)_analyseWindowMs) ? _fpsStatistic.Fps : _defaultAvgFps;

            var necessaryCount = CalcMaxElementsCount(_analyseWindowMs, _avgFps);
            var currentCount = MaxElementsCount;
            // Hysteresis: resize only when the gap exceeds 10% of the current count, at least 2.
            // At 125 the threshold is 12.5, so 30 fps (needs 150) resizes and 27 fps (needs 135)
            // does not.
            var difference = Math.Max(2, currentCount * 0.1);
            if (Math.Abs(currentCount - necessaryCount) > difference)
            {
                MaxElementsCount = necessaryCount;
            }
        }
    }
}

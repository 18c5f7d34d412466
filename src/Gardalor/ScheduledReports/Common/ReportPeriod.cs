using System;

namespace Gardalor.ScheduledReports.Common
{
    /// <summary>
    /// The time span a report covers: PeriodLength back from EndTime.
    /// </summary>
    [Serializable]
    public sealed class ReportPeriod
    {
        public ReportPeriod(DateTime endTime, TimeSpan periodLength)
        {
            EndTime = endTime;
            PeriodLength = periodLength;
        }

        public DateTime EndTime { get; }

        public TimeSpan PeriodLength { get; }
    }
}

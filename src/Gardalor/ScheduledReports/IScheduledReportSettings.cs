using Gardalor.ScheduledReports.Common;

namespace Gardalor.ScheduledReports
{
    /// <summary>
    /// An analyst's report settings, stored in the send-report action as JSON with type info.
    /// Period is moved to the trigger time each time the action runs.
    /// </summary>
    public interface IScheduledReportSettings
    {
        ReportPeriod Period { get; set; }

        bool IsValid();
    }
}

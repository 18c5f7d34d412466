namespace Gardalor.ScheduledReports
{
    /// <summary>
    /// A generated report: its kind tells which result class carries the body, the summary is sent
    /// before it.
    /// </summary>
    public interface IScheduledReportResult
    {
        ScheduledReportType ReportType { get; }
        string ResultSummary { get; }
    }
}

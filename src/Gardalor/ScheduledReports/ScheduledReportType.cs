namespace Gardalor.ScheduledReports
{
    /// <summary>
    /// The kind of body a report result carries (HtmlTableReportResult, ChartReportResult,
    /// CsvReportResult).
    /// </summary>
    public enum ScheduledReportType
    {
        Table,
        Graph,
        CSV
    }
}

namespace Gardalor.ScheduledReports.ReportResults
{
    /// <summary>
    /// A report whose body is an HTML table fragment.
    /// </summary>
    public sealed class HtmlTableReportResult : IScheduledReportResult
    {
        public HtmlTableReportResult(string resultSummary, string htmlFormattedString)
        {
            ResultSummary = resultSummary;
            HtmlFormattedString = htmlFormattedString;
        }

        public ScheduledReportType ReportType => ScheduledReportType.Table;

        public string ResultSummary { get; }

        public string HtmlFormattedString { get; }
    }
}

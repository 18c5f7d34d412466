namespace Gardalor.ScheduledReports.ReportResults
{
    /// <summary>
    /// A report whose body is CSV text, sent as an attachment.
    /// </summary>
    public sealed class CsvReportResult : IScheduledReportResult
    {
        public CsvReportResult(string resultSummary, string csvFormattedString)
        {
            ResultSummary = resultSummary;
            CsvFormattedString = csvFormattedString;
        }

        public ScheduledReportType ReportType => ScheduledReportType.CSV;

        public string ResultSummary { get; }

        public string CsvFormattedString { get; }
    }
}

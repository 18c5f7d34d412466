using System.Drawing;

namespace Gardalor.ScheduledReports.ReportResults
{
    /// <summary>
    /// A report whose body is a chart image: raw pixel bytes of the given size, with the HTML that
    /// heads it in the mail.
    /// </summary>
    public sealed class ChartReportResult : IScheduledReportResult
    {
        public ChartReportResult(string resultSummary, string htmlHead, Size size, byte[] imageBytes)
        {
            ResultSummary = resultSummary;
            HtmlHead = htmlHead;
            Size = size;
            ImageBytes = imageBytes;
        }

        public ScheduledReportType ReportType => ScheduledReportType.Graph;

        public string ResultSummary { get; }

        public string HtmlHead { get; }

        public Size Size { get; }

        public byte[] ImageBytes { get; }
    }
}

/*
 * Turns a scheduled report result into the MIME parts of a mail. The first part is always an HTML
 * part holding the report summary. A second part depends on the report type: an inline HTML table,
 * an embedded chart built in the GDI partial, or a CSV attachment. If the report type and the
 * result's concrete class disagree, an InvalidCastException is thrown. Any other report type
 * throws ArgumentOutOfRangeException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

using Gardalor.ScheduledReports.ReportResults;

using MimeKit;

namespace Gardalor.ScheduledReports
{
    partial class MailScheduledReportContentGenerator
    {
        /// <summary>
        /// The threshold is measured in UTF-8 bytes of the table HTML, not in characters.
        /// </summary>
        private const int MaxMailBodySizeBytes = 92160; //90 kB
        private static readonly Encoding TextEncoding = Encoding.UTF8;

        public List<MimeEntity> GetReportContent(IScheduledReportResult report)
        {
            var type = report.ReportType;
            var reportContentList = new List<MimeEntity>();

            // Only "\n" is converted, so "a\r\nb" becomes "a\r<br>b". Without this, line breaks in
            // the summary would collapse in HTML.
            var htmlBody = report.ResultSummary.Replace('\n'.ToString(), "<br>");
            var textPart = new TextPart("html") { Text = htmlBody };
            reportContentList.Add(textPart);

            // Each case checks the concrete type before casting, so a report whose ReportType
            // disagrees with its class fails with a message naming both.
            switch (type) {
                case ScheduledReportType.Table:
                    if (!(report is HtmlTableReportResult tableReport)) {
                        throw new InvalidCastException($"Recieved {report.GetType()} when expected {nameof(HtmlTableReportResult)}");
                    }
                    SaveTextToMail(tableReport.HtmlFormattedString, reportContentList);
                    break;
                case ScheduledReportType.Graph:
                    if (!(report is ChartReportResult chartReport)) {
                        throw new InvalidCastException($"Recieved {report.GetType()} when expected {nameof(ChartReportResult)}");
                    }
                    SaveImageToMail(chartReport, reportContentList);
                    break;
                case ScheduledReportType.CSV:
                    if (!(report is CsvReportResult csvReport)) {
                        throw new InvalidCastException($"Recieved {report.GetType()} when expected {nameof(CsvReportResult)}");
                    }
                    SaveCsvToMail(csvReport.CsvFormattedString, reportContentList);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            return reportContentList;
        }


        private static void SaveTextToMail(string text, ICollection<MimeEntity> mail)
        {
            var textBytesCount = TextEncoding.GetByteCount(text);
            // The comparison is strictly greater, so exactly 92160 bytes still goes inline. For
            // example, 50,000 two-byte characters make 100,000 bytes, and the table becomes an
            // attachment.
            if (textBytesCount > MaxMailBodySizeBytes) {
                SaveTableAsFileToMail(text, mail);
                return;
            }

            var textPart = new TextPart("html");
            textPart.SetText(TextEncoding, text);

            mail.Add(textPart);
        }

        private static void SaveTableAsFileToMail(string text, ICollection<MimeEntity> mail)
        {
            // Wraps the table fragment in a minimal document so the attached file opens as a
            // standalone page.
            var htmlBody = $"<!DOCTYPE html><html><body>{text}</body></html>";

            var stream = new MemoryStream(TextEncoding.GetBytes(htmlBody))
            {
                Position = 0
            };

            // Base64 transfer encoding and attachment disposition. The name follows the local-time
            // pattern "dd_MM_yyyy HH.mm.ss.html", so two attachments made in the same second get
            // the same name.
            var htmlMimePart = new MimePart("text", "html")
            {
                Content = new MimeContent(stream, ContentEncoding.Default),
                ContentDisposition = new ContentDisposition("attachment"),
                ContentTransferEncoding = ContentEncoding.Base64,
                FileName = $"{DateTime.Now:dd_MM_yyyy HH.mm.ss}.{"html"}"
            };

            mail.Add(htmlMimePart);
        }

        private static void SaveCsvToMail(string text, ICollection<MimeEntity> mail)
        {
            var stream = new MemoryStream(TextEncoding.GetBytes(text))
            {
                Position = 0
            };

            // Uses the same local-time naming as the HTML attachment, with a ".csv" extension.
            var desiredFileName = $"{DateTime.Now:dd_MM_yyyy HH.mm.ss}.{"csv"}";

            var attachment = new MimePart("text", "csv")
            {
                Content = new MimeContent(stream, ContentEncoding.Default),
                ContentDisposition = new ContentDisposition("attachment"),
                ContentTransferEncoding = ContentEncoding.Base64,
                FileName = desiredFileName
            };

            mail.Add(attachment);
        }
    }
}

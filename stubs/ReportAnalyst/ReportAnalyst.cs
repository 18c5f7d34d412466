// Stand-in for the outside video analyst plug-ins that make scheduled reports, which can't be had here: the report
// engine pairs a channel's report action with the analyst enabled on the channel whose type's GUID the action names
// (IScheduledReportGenerator). The live channel hands it its events (it is one of the channel's event queues); its
// report counts, hour by hour over the action's period, the events it was handed of the type its settings name,
// as the table, chart or CSV that its settings ask for.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Gardalor;
using Gardalor.Analysis;
using Gardalor.RealTimeFrameProviding;
using Gardalor.ScheduledReports;
using Gardalor.ScheduledReports.Common;
using Gardalor.ScheduledReports.ReportResults;

namespace ReportAnalyst
{
    [Guid("6E0C7A52-3B1D-4F0A-9C55-2D8E4B7F1A30")]
    [PluginGUIName("Report analyst (stand-in)")]
    public sealed class ReportAnalyst : IVideoAnalyst, IScheduledReportGenerator, IQueueWriter<CoreEvent>
    {
        /// <summary>
        /// The type (its GUID) and time (UTC) of each event the channel handed over.
        /// </summary>
        private readonly List<KeyValuePair<Guid, DateTime>> _events = new List<KeyValuePair<Guid, DateTime>>();

        public bool IsDisposed => false;

        public void Enqueue(CoreEvent data)
        {
            if (data?.RawEvent != null)
                lock (_events)
                    _events.Add(new KeyValuePair<Guid, DateTime>(data.RawEvent.GetType().GUID, data.RawEvent.EventTime));
        }

        public Task<IScheduledReportResult> GenerateReportAsync(IScheduledReportSettings settings, CancellationToken token)
        {
            var reportSettings = (ReportAnalystSettings)settings;
            var end = settings.Period.EndTime;
            var start = end - settings.Period.PeriodLength;
            var hours = Enumerable.Range(0, (int)Math.Ceiling(settings.Period.PeriodLength.TotalHours))
                .Select(i => start.AddHours(i)).ToList();
            List<DateTime> times;
            lock (_events)
                times = _events.Where(e => e.Key == reportSettings.EventTypeId).Select(e => e.Value).ToList();
            var counts = hours.Select(hour => times.Count(time => time >= hour && time < hour.AddHours(1) && time < end)).ToList();
            var summary = $"Detections from {start:yyyy-MM-dd HH:mm} to {end:yyyy-MM-dd HH:mm} UTC: {counts.Sum()}";
            IScheduledReportResult result;
            switch (reportSettings.ReportType)
            {
                case ScheduledReportType.Table:
                    result = new HtmlTableReportResult(summary, "<table><tr><th>Hour</th><th>Detections</th></tr>" +
                        string.Concat(hours.Select((hour, i) => $"<tr><td>{hour:yyyy-MM-dd HH:mm}</td><td>{counts[i]}</td></tr>")) + "</table>");
                    break;
                case ScheduledReportType.CSV:
                    result = new CsvReportResult(summary, "hour;detections\n" +
                        string.Concat(hours.Select((hour, i) => $"{hour:yyyy-MM-dd HH:mm};{counts[i]}\n")));
                    break;
                default:
                    result = new ChartReportResult(summary, "<h3>Detections by hour</h3>", new Size(24 * hours.Count + 8, 108), DrawBars(counts));
                    break;
            }
            return Task.FromResult(result);
        }

        /// <summary>
        /// One bar a count on a white 32-bit picture, 100 pixels for the largest count, as raw rows.
        /// </summary>
        private static byte[] DrawBars(List<int> counts)
        {
            using (var bitmap = new Bitmap(24 * counts.Count + 8, 108, PixelFormat.Format32bppRgb))
            {
                using (var graphics = Graphics.FromImage(bitmap))
                {
                    graphics.Clear(Color.White);
                    graphics.DrawLine(Pens.Black, 4, 104, bitmap.Width - 4, 104);
                    var max = Math.Max(1, counts.Max());
                    for (var i = 0; i < counts.Count; i++)
                    {
                        var height = 100 * counts[i] / max;
                        graphics.FillRectangle(Brushes.SteelBlue, 8 + 24 * i, 104 - height, 16, height);
                    }
                }
                var data = bitmap.LockBits(new Rectangle(Point.Empty, bitmap.Size), ImageLockMode.ReadOnly, bitmap.PixelFormat);
                try
                {
                    var bytes = new byte[data.Stride * bitmap.Height];
                    Marshal.Copy(data.Scan0, bytes, 0, bytes.Length);
                    return bytes;
                }
                finally
                {
                    bitmap.UnlockBits(data);
                }
            }
        }
    }

    /// <summary>
    /// The analyst's report settings, kept in the report action: the period, the events counted (the
    /// GUID of their type, as the catalogue of event types names it) and the report's form.
    /// </summary>
    public sealed class ReportAnalystSettings : IScheduledReportSettings
    {
        public ReportPeriod Period { get; set; }

        public Guid EventTypeId { get; set; }

        public ScheduledReportType ReportType { get; set; }

        public bool IsValid()
        {
            return Period != null && Period.PeriodLength > TimeSpan.Zero;
        }
    }
}

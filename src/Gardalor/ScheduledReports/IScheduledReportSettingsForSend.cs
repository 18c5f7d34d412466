/*
 * Send settings for a scheduled report: analyst id, report settings and sender type.
 */
using System;

namespace Gardalor.ScheduledReports
{
    public interface IScheduledReportSettingsForSend
    {
        Guid AnalystId { get; }
        IScheduledReportSettings ReportSettings { get; }
        ScheduledReportSenderType SenderType { get; }
    }
}

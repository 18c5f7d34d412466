/*
 * Maps analytic ids to a channel's enabled state and holds the settings a scheduled report is sent
 * with. IsAnalyticEnabled answers through a dedicated channel flag for three built-in analytics,
 * and through the channel's attached-analytics list for any other id. The two settings classes are
 * immutable carriers tagged with their sender type. One holds a target file path; the other holds
 * mail details and an SMTP server.
 */
using System;
using Gardalor.Config;
using Gardalor.Email;

namespace Gardalor.ScheduledReports
{
    public static class SecChannelExtension
    {
        private static readonly Guid _interactiveSearchId = Guid.Parse("11EA4B56-559B-4AB7-B8A7-80EB116BF56D");
        private static readonly Guid _loudSoundId = Guid.Parse("07EA4B56-559B-4AB7-B8A7-80EB116BF56D");
        private static readonly Guid _faceDetectionId = Guid.Parse("57EA4B56-559B-4AB7-B8A7-80EB116BF56D");

        /// <summary>
        /// A null channel reports every analytic as disabled. The three fixed ids are checked
        /// before the attached list, so each counts as enabled only through its channel flag, even
        /// if it also appears in AttachedAnalysts.
        /// </summary>
        public static bool IsAnalyticEnabled(this SecChannel channel, Guid analyticId)
        {
            if (channel == null)
            {
                return false;
            }

            if (analyticId == _interactiveSearchId)
            {
                return channel.IsInteractiveSearchEnabled;
            }

            if (analyticId == _loudSoundId)
            {
                return channel.SoundDetectorEnable;
            }

            if (analyticId == _faceDetectionId)
            {
                return channel.IsFaceDetectorEnabled;
            }

            return channel.AttachedAnalysts.Contains(analyticId);
        }
    }

    public class FileScheduledReportSettingsForSend : IScheduledReportSettingsForSend
    {
        public FileScheduledReportSettingsForSend(IScheduledReportSettings reportSettings, string filePath, Guid analystId)
        {
            ReportSettings = reportSettings;
            FilePath = filePath;
            AnalystId = analystId;
        }

        public ScheduledReportSenderType SenderType => ScheduledReportSenderType.File;

        public Guid AnalystId { get; }

        public IScheduledReportSettings ReportSettings { get; }

        public string FilePath { get; }
    }

    public class MailScheduledReportSettingsForSend : IScheduledReportSettingsForSend
    {
        public ScheduledReportSenderType SenderType => ScheduledReportSenderType.Mail;

        public Guid AnalystId { get; }

        public IScheduledReportSettings ReportSettings { get; }

        public MailInfo MailInfo { get; }

        public SmtpServer SmtpServer { get; }

        public MailScheduledReportSettingsForSend(IScheduledReportSettings reportSettings, SmtpServer smtpServer, MailInfo mailInfo, Guid analystId)
        {
            SmtpServer = smtpServer;
            MailInfo = mailInfo;
            ReportSettings = reportSettings;
            AnalystId = analystId;
        }
    }
}

/*
 * Mails one scheduled report. It builds the MIME parts with MailScheduledReportContentGenerator
 * and hands them, together with the SMTP server and mail info from the settings, to an
 * EmailSender. It then picks OAuth or password login to send.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using Gardalor.Email;

namespace Gardalor.ScheduledReports
{
    class MailScheduledReportSender : IScheduledReportSender<MailScheduledReportSettingsForSend>
    {
		public async Task Send(
            IScheduledReportResult report,
            MailScheduledReportSettingsForSend settingsForSend,
            CancellationToken token)
        {
            var mailGenerator = new MailScheduledReportContentGenerator();
            
            var reportContentList = mailGenerator.GetReportContent(report);

            var mailSender = new EmailSender(reportContentList, settingsForSend.SmtpServer, settingsForSend.MailInfo);

            var mailService = MailServiceResolver.ToMailService(settingsForSend.SmtpServer.ServerAdress);
            // OAuth is used only when an access token is set and the server address resolves to a
            // known mail service. A token with MailService.Other still falls back to password
            // login.
            if (!string.IsNullOrEmpty(settingsForSend.SmtpServer.AccessToken) && (mailService != MailService.Other))
            {
                await mailSender.SendWithOAuthAsync(token);
            }
            else
            {
                await mailSender.SendWithPasswordAsync(token);
            }
           
        }
    }
}

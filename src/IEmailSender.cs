/*
 * Sends a MimeKit message through a given SMTP server asynchronously, with cancellation.
 */
using System.Threading;
using System.Threading.Tasks;
using MimeKit;
using Gardalor.Email;

public interface IEmailSender
{
    Task SendEmailAsync(MimeMessage message, SmtpServer server,
        CancellationToken cancellationToken);
}

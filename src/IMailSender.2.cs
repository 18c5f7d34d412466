/*
 * Sends a MimeKit message asynchronously through a given SMTP server, taking a cancellation token.
 */
using Gardalor.Email;
using MimeKit;
using System.Threading.Tasks;

public interface IMailSender
{
	Task SendMailAsync(MimeMessage message, SmtpServer smtpServer, System.Threading.CancellationToken cancellationToken);
}

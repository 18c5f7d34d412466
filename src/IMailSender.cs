/*
 * Asynchronously sends a MimeKit message through a given SMTP server, with cancellation.
 */
using System.Threading;
using System.Threading.Tasks;
using Gardalor.Email;
using MimeKit;

public interface IMailSender
{
    Task SendMailAsync(MimeMessage email, SmtpServer server, CancellationToken cancelToken);
}

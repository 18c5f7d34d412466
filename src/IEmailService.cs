/*
 * Creates mail senders by sender name and selects an SMTP server from a given one.
 */
using Gardalor;
using Gardalor.Email;

public interface IEmailService : IService
{
    IMailSender CreateMailSender(string senderName);
    SmtpServer SelectSmtpServer(SmtpServer server);
}

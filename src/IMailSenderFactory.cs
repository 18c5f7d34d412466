/*
 * Declares creation of named mail senders and preparation of SMTP server settings.
 */
using Gardalor;
using Gardalor.Email;

// ReSharper disable once CheckNamespace
public interface IMailSenderFactory : IService
{
	IMailSender CreateMailSender(string name);

	SmtpServer PrepareSmtpServer(SmtpServer smtpServer);
}

/*
 * Picks a mail sender from the host detected in the sender address and passes the requested SMTP
 * server through unchanged. All three sender instances are created once in the constructor, and
 * the two dedicated ones share one options object.
 */
using System;
using System.Net.Mail;
using Gardalor;
using MailKit;

public class MailServerSelector : IService, IEmailService
{
    private readonly GmailService _gmailService;
    private readonly YandexService _yandexService;
    private readonly DefaultMailService _log;

    public MailServerSelector()
    {
        var options = new MailServiceOptions();

        _gmailService = new GmailService(options);
        _yandexService = new YandexService(options);
        _log = new DefaultMailService();
    }

    public IMailSender CreateMailSender(string mailFrom)
    {
        // Gmail and Yandex hosts get their dedicated senders and Other gets DefaultMailService;
        // any further enum value throws ArgumentOutOfRangeException.
        var service = MailServiceDetector.FromHost(mailFrom);
        switch (service)
        {
            case Gardalor.Email.MailService.Gmail:
                return _gmailService;
            case Gardalor.Email.MailService.Yandex:
                return _yandexService;
            case Gardalor.Email.MailService.Other:
                return _log;
            default:
                throw new ArgumentOutOfRangeException("mailService", service, null);
        }
    }

    public Gardalor.Email.SmtpServer SelectSmtpServer(Gardalor.Email.SmtpServer smtpServer)
    {
        return smtpServer;
    }
}

/*
 * Picks an email sender by the mail service an address resolves to, and selects SMTP servers from
 * the settings list.
 */
using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.Email;

public class DefaultMailSettingProvider : IService, ISmtpServerSelector
{
	private readonly GmailEmailSender gmailEmailSender;

	private readonly SmtpMailSender smtpMailSender;

	private readonly SmtpEmailSender smtpEmailSender;

	public DefaultMailSettingProvider()
	{
		// The Gmail and Yandex senders share one caching token provider.
		var tokenProvider = new CachingTokenProvider();
		gmailEmailSender = new GmailEmailSender(tokenProvider);
		smtpMailSender = new SmtpMailSender(tokenProvider);
		smtpEmailSender = new SmtpEmailSender();
	}

	public IEmailSender ProvideMailSender(string email)
	{
		var mailService = MailServiceResolver.ToMailService(email);
		switch (mailService)
		{
			case MailService.Gmail:
				return gmailEmailSender;
			case MailService.Yandex:
				return smtpMailSender;
			case MailService.Other:
				return smtpEmailSender;
			default:
				throw new ArgumentOutOfRangeException(nameof(mailService), mailService, null);
		}
	}

	public SmtpServer SelectSmtpServer(List<SmtpServer> serversFromSettings, int port)
	{
		// The port argument is used as a list index; a value outside the list throws
		// ArgumentOutOfRangeException.
		return serversFromSettings[port];
	}
}

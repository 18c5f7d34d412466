using Gardalor.Email;

public static partial class MailServiceResolver
{
	// Public mutable fields: any assignment changes how every later call is resolved.
	public static string GmailHost = "smtp.gmail.com";
	public static string YandexHost = "smtp.yandex.ru";

	public static MailService ToMailService(string smtpServerAddress)
	{
		// Exact, case-sensitive match; any other host, including null, maps to Other.
		if (smtpServerAddress == GmailHost)
			return MailService.Gmail;
		if (smtpServerAddress == YandexHost)
			return MailService.Yandex;
		return MailService.Other;
	}
}

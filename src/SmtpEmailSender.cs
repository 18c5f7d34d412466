using System.Threading;
using System.Threading.Tasks;

using MimeKit;
using MailKit.Net.Smtp;
using MailKit.Security;

public class SmtpEmailSender : IEmailSender
{
	/// <summary>
	/// Send the specified message to the specified server.
	/// </summary>
	/// <param name="message">The message to send.</param>
	/// <param name="server">The server.</param>
	/// <param name="cancellationToken">The cancellation token.</param>
	/// <exception cref="System.OperationCanceledException">
	/// The operation was canceled via the cancellation token.
	/// </exception>
	public async Task SendEmailAsync(MimeMessage message, Gardalor.Email.SmtpServer server, CancellationToken cancellationToken)
	{
		cancellationToken.ThrowIfCancellationRequested();

		using (var client = new SmtpClient())
		{
			// With UseSsl, Auto lets MailKit pick SSL or STARTTLS from the port; otherwise the
			// connection stays plain.
			SecureSocketOptions ssl = server.UseSsl ? SecureSocketOptions.Auto : SecureSocketOptions.None;
			await client.ConnectAsync(server.ServerAdress, server.Port, ssl, cancellationToken);

			// Note: since we don't have an OAuth2 token, disable
			// the XOAUTH2 authentication mechanism.
			client.AuthenticationMechanisms.Remove("XOAUTH2");

			// Note: only needed if the SMTP server requires authentication
			if (!string.IsNullOrEmpty(server.UserName) && !string.IsNullOrEmpty(server.Password))
			{
				await client.AuthenticateAsync(server.UserName, server.Password, cancellationToken);
			}

			await client.SendAsync(message, cancellationToken);
			// Passing true sends QUIT before closing.
			await client.DisconnectAsync(true, cancellationToken);
		}
	}
}

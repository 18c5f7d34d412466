/*
 * Sends a MIME message over SMTP with OAuth2. It gets an access token for the server's user from
 * the injected handler, then connects with STARTTLS, authenticates through SASL OAuth2, sends the
 * message and disconnects. A TokenProviderException is logged and rethrown unchanged; other
 * exceptions pass up without logging.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using log4net;
using MailKit.Net.Smtp;
using MailKit.Security;
using MimeKit;
using Gardalor.Email;

public class SmtpMailSender: IEmailSender
{
    private readonly IAsyncRequestHandler _tokenProvider;
    private readonly Gardalor.IMcLogger _logger = LogHost.GetLogger2(
            "YandexService");

    public SmtpMailSender(IAsyncRequestHandler tokenProvider)
    {
        this._tokenProvider = tokenProvider;
    }

    public async Task SendEmailAsync(MimeMessage message, SmtpServer server, CancellationToken cancellationToken)
    {
        TokenProviderRefreshResult token;
        try
        {
            token = await this._tokenProvider.HandleAsync(OAuthCredentials.FromServer(server),cancellationToken);
        }
        catch (TokenProviderException ex)
        {
            this._logger.LogException(ex, "Error during get access token");
            throw;
        }
        // Checks cancellation after a possibly slow token refresh, before a connection is opened.
        cancellationToken.ThrowIfCancellationRequested();
        using (SmtpClient client = new SmtpClient())
        {
            await client.ConnectAsync(server.ServerAdress, server.Port,SecureSocketOptions.StartTls, cancellationToken);
            SaslMechanismOAuth2 saslMechanismOAuth2 = new SaslMechanismOAuth2(server.User, token.AccessToken);
            await client.AuthenticateAsync(saslMechanismOAuth2,cancellationToken);
            await client.SendAsync(message,cancellationToken);
            // Passing true sends QUIT before closing. The using block disposes the client even if
            // an earlier step throws.
            await client.DisconnectAsync(true, cancellationToken);
        }
 
    }
}

using MimeKit;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

/// <summary>
/// Sends through the Gmail web API with an OAuth bearer token rather than SMTP.
/// </summary>
public class GmailEmailSender : IEmailSender
{
	private readonly IAsyncRequestHandler _tokenHandler;
	private readonly Gardalor.IMcLogger _logger = LogHost.GetLogger2("GmailService");
	private readonly string GmailSendUrl = "https://www.googleapis.com/gmail/v1/users/{0}/messages/send";

	public GmailEmailSender(IAsyncRequestHandler tokenHandler)
	{
		_tokenHandler = tokenHandler;
	}

	/// <summary>
	/// Send a message to the specified server.
	/// </summary>
	/// <param name="message">The message to send.</param>
	/// <param name="server">The server.</param>
	/// <param name="cancellationToken">The cancellation token.</param>
	/// <exception cref="Gardalor.Email.TokenProviderException">
	/// An error getting the access token.
	/// </exception>
	public async Task SendEmailAsync(MimeMessage message, Gardalor.Email.SmtpServer server, CancellationToken cancellationToken)
	{
		OAuthCredentials credentials = OAuthCredentials.FromServer(server);
		TokenProviderRefreshResult accessTokenResponse;
		try
		{
			// A token failure is logged and rethrown unchanged, so no request is made without an
			// access token.
			accessTokenResponse = await _tokenHandler.HandleAsync(credentials, cancellationToken);
		}
		catch (Gardalor.Email.TokenProviderException ex)
		{
			_logger.LogException(ex, "Error during get access token");
			throw;
		}

		// The server's User fills the {0} slot and becomes the mailbox the message is sent from.
		string url = string.Format(GmailSendUrl, server.User);
		string encodedMessage;

		using (var stream = new MemoryStream())
		{
			message.WriteTo(stream, cancellationToken);
			// Gmail expects the raw message in URL-safe Base64, so '+' and '/' become '-' and '_';
			// a message whose bytes encode to "a+b/" is sent as "a-b_".
			string raw = Base64Helper.Base64Encode(stream.ToArray()).Replace('+', '-').Replace('/', '_');

			encodedMessage = JsonHelper.SerializeJson(new Dictionary<string, string> { { "raw", raw } });
		}

		using (HttpResponseMessage response = await SendEmailRequestAsync(url, accessTokenResponse, encodedMessage, cancellationToken))
		{
			// Any status other than 200 is logged and raised as an exception, so the caller does
			// not see a rejected send as success.
			if (response.StatusCode != HttpStatusCode.OK)
			{
				_logger.LogError(string.Format("Failed to send email (Google) Status Code = {0}", response.StatusCode));
				throw new HttpRequestException(string.Format("Failed to send email (Google) Status Code = {0}", response.StatusCode));
			}
		}
	}

	private async Task<HttpResponseMessage> SendEmailRequestAsync(string url, TokenProviderRefreshResult accessToken, string content, CancellationToken cancellationToken)
	{
		var client = new WebRequestClient();
		string authorization = "Bearer " + accessToken.AccessToken;
		client.Headers.Add(HttpRequestHeader.Authorization, authorization);
		var stringContent = new StringContent(content, Encoding.UTF8, "application/json");
		return await client.PostAsync(url, stringContent, cancellationToken);
	}
}

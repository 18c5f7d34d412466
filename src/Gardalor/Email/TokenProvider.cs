/*
 * Refreshes an OAuth access token. AccessTokenRefresher writes a form-encoded refresh_token grant
 * to the configured token URI and reads the reply as UTF-8 text. It then deserializes the reply
 * into AccessTokenResponse and packs the new token, with its absolute UTC expiry, into an
 * immutable TokenProviderRefreshResult. Network failures reach callers as TokenProviderException.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Gardalor.Email;

namespace Gardalor.Email
{
	public class AccessTokenResponse
	{
		public string access_token;
		public string expires_in;
		public string refresh_token;
	}
}

internal class AccessTokenRefresher
{
	/// <summary>
	/// Cancellation is checked only between steps, and the web calls themselves are not cancelled.
	/// Only WebException is wrapped, so a FormatException from a non-numeric expires_in escapes
	/// unchanged.
	/// </summary>
	public async Task<TokenProviderRefreshResult> RefreshAccessTokenAsync(OAuthCredentials config, CancellationToken cancellationToken)
	{
		try
		{
			var request = await CreatePostRequestAsync(config);
			cancellationToken.ThrowIfCancellationRequested();
			var body = await ReadResponseBodyAsync(request);
			cancellationToken.ThrowIfCancellationRequested();
			var response = JsonHelper.DeserializeJson<AccessTokenResponse>(body);
			var accessToken = response.access_token;
			var expiresIn = response.expires_in;
			if (string.IsNullOrEmpty(accessToken))
				throw new TokenProviderException("New token was not received from " + config.TokenUri + " when refresh token");
			// Convert.ToInt32 turns a null expires_in into 0, which makes the token already
			// expired. A value of "3600" gives an expiry one hour after now.
			var seconds = Convert.ToInt32(expiresIn);
			var expiresAt = DateTime.UtcNow + new TimeSpan(0, 0, seconds);
			// The refresh token from the config is returned, not the refresh_token field of the
			// response.
			return new TokenProviderRefreshResult(accessToken, config.RefreshToken, expiresAt);
		}
		catch (WebException e)
		{
			throw new TokenProviderException("Error during refresh access token", e);
		}
	}

	/// <summary>
	/// The body is fully written and the stream closed before returning, so the caller only has to
	/// fetch the response.
	/// </summary>
	private async Task<HttpWebRequest> CreatePostRequestAsync(OAuthCredentials config)
	{
		var url = config.TokenUri;
		var request = WebRequest.Create(url) as HttpWebRequest;
		if (request == null)
			throw new TokenProviderException("Incorrect url " + url + " for refresh token");
		request.Method = "POST";
		request.ContentType = "application/x-www-form-urlencoded";
		// Each value is URL-encoded so that characters such as & or = in a secret cannot split the
		// form fields.
		var postData = "client_id=" + WebUtility.UrlEncode(config.ClientId) +
						"&client_secret=" + WebUtility.UrlEncode(config.ClientSecret) +
						"&refresh_token=" + WebUtility.UrlEncode(config.RefreshToken) +
						"&grant_type=refresh_token";
		var stream = await request.GetRequestStreamAsync();
		var bytes = Encoding.UTF8.GetBytes(postData);
		stream.Write(bytes, 0, bytes.Length);
		stream.Close();
		return request;
	}

	private async Task<string> ReadResponseBodyAsync(HttpWebRequest request)
	{
		// An HTTP error status makes GetResponseAsync throw WebException, which
		// RefreshAccessTokenAsync turns into TokenProviderException.
		var response = await request.GetResponseAsync();
		if (response == null)
			throw new TokenProviderException(string.Format("No response from {0} ", request.RequestUri) + "when refresh token");
		var stream = response.GetResponseStream();
		if (stream == null)
			throw new TokenProviderException(string.Format("No response stream from {0} ", request.RequestUri) + "when refresh token");
		var encoding = Encoding.GetEncoding("utf-8");
		using (var reader = new StreamReader(stream, encoding))
		{
			return await reader.ReadToEndAsync();
		}
	}
}

public class TokenProviderRefreshResult
{
	private readonly string accessToken;
	private readonly string refreshToken;
	private readonly DateTime expiresAt;

	public TokenProviderRefreshResult(string accessToken, string refreshToken, DateTime expiresAt)
	{
		this.accessToken = accessToken;
		this.refreshToken = refreshToken;
		this.expiresAt = expiresAt;
	}

	public string AccessToken => accessToken;

	public string RefreshToken => refreshToken;

	public DateTime ExpiresAt => expiresAt;

	/// <summary>
	/// Two results are equal when all three fields match. GetHashCode below needs both tokens
	/// non-null, or it throws NullReferenceException.
	/// </summary>
	public override bool Equals(object obj)
	{
		if (!(obj is TokenProviderRefreshResult other))
			return false;
		return AccessToken == other.AccessToken &&
				RefreshToken == other.RefreshToken &&
				ExpiresAt == other.ExpiresAt;
	}

	public override int GetHashCode()
	{
		return AccessToken.GetHashCode() ^ RefreshToken.GetHashCode() ^ ExpiresAt.GetHashCode();
	}
}

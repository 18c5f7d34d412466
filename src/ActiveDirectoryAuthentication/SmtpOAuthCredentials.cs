/*
 * Immutable holder of the OAuth values used for SMTP: the refresh token, user, client id and
 * secret, token endpoint, access token and its UTC expiry. FromSmtpServer builds one from an
 * SmtpServer's matching properties.
 */
using System;
using Gardalor.Email;

namespace ActiveDirectoryAuthentication
{
  public class SmtpOAuthCredentials
  {
    /// <summary>
    /// The access token is the last parameter, after the expiry. Callers must keep this positional
    /// order, because all the strings share one type and a swap would still compile.
    /// </summary>
    public SmtpOAuthCredentials(string refreshToken, string user, string clientId, string clientSecret, string tokenUri, DateTime expireTimeUtc, string accessToken)
    {
      _refreshToken = refreshToken;
      _user = user;
      _clientId = clientId;
      _clientSecret = clientSecret;
      _tokenUri = tokenUri;
      _expireTimeUtc = expireTimeUtc;
      _accessToken = accessToken;
    }

    public string AccessToken => _accessToken;

    public DateTime ExpireTimeUtc => _expireTimeUtc;

    public string RefreshToken => _refreshToken;

    public string User => _user;

    public string ClientId => _clientId;

    public string ClientSecret => _clientSecret;

    public string TokenUri => _tokenUri;

    /// <summary>
    /// Each value is read from the server as it is at the time of the call, so later changes to the
    /// server are not reflected here.
    /// </summary>
    public static SmtpOAuthCredentials FromSmtpServer(SmtpServer server)
    {
      return new SmtpOAuthCredentials(server.RefreshToken, server.User, server.ClientId, server.ClientSecret, server.TokenUri, server.ExpireTimeUtc, server.AccessToken);
    }

    private readonly string _accessToken;

    private readonly DateTime _expireTimeUtc;

    private readonly string _refreshToken;

    private readonly string _user;

    private readonly string _clientId;

    private readonly string _clientSecret;

    private readonly string _tokenUri;
  }
}

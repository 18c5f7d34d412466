/*
 * Holds one account's OAuth settings: the current access token and its UTC expiry, the refresh
 * token, the user name, and the client id, secret and token endpoint. All values are set once in
 * the constructor and exposed through read-only properties, so an instance never changes after
 * creation. FromServer builds an instance by copying the matching values from an SmtpServer.
 */
using System;
using System.Net.Http.Headers;
using Gardalor.Email;

public class OAuthCredentials
{
    private readonly string _accessToken;

    private readonly DateTime _expireTimeUtc;

    private readonly string _refreshToken;

    private readonly string _user;

    private readonly string _clientId;

    private readonly string _clientSecret;

    private readonly string _tokenUri;

    /// <summary>
    /// The parameter order puts the refresh token first and the access token last, unlike the order
    /// of the properties, so positional callers must follow it as FromServer does.
    /// </summary>
    public OAuthCredentials(
        string refreshToken,
        string user,
        string clientId,
        string clientSecret,
        string tokenUri,
        DateTime expireTimeUtc,
        string accessToken)
    {
        this._refreshToken = refreshToken;
        this._user = user;
        this._clientId = clientId;
        this._clientSecret = clientSecret;
        this._tokenUri = tokenUri;
        this._expireTimeUtc = expireTimeUtc;
        this._accessToken = accessToken;
    }

    public string AccessToken
    {
        get
        {
            return this._accessToken;
        }
    }

    /// <summary>
    /// Nothing here converts this value to UTC. The caching provider compares it against
    /// DateTime.UtcNow, so callers must pass a UTC time.
    /// </summary>
    public DateTime ExpireTimeUtc
    {
        get
        {
            return this._expireTimeUtc;
        }
    }

    public string RefreshToken
    {
        get
        {
            return this._refreshToken;
        }
    }

    /// <summary>
    /// The caching provider uses this value as its cache key.
    /// </summary>
    public string User
    {
        get
        {
            return this._user;
        }
    }

    public string ClientId
    {
        get
        {
            return this._clientId;
        }
    }

    public string ClientSecret
    {
        get
        {
            return this._clientSecret;
        }
    }

    public string TokenUri
    {
        get
        {
            return this._tokenUri;
        }
    }

    public static OAuthCredentials FromServer(
        SmtpServer server)
    {
        return new OAuthCredentials(server.RefreshToken, server.User, server.ClientId, server.ClientSecret, server.TokenUri, server.ExpireTimeUtc, server.AccessToken);
    }
}

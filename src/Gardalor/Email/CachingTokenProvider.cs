/*
 * Serves OAuth access tokens from an in-memory dictionary keyed by user name. The first request
 * for a user seeds the cache from that request's own credentials. A cached token is returned while
 * it is more than ten seconds from expiry; otherwise the refresher is awaited and its result
 * replaces the entry. The exception type declared below is the one the mail sender catches and
 * logs.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Gardalor.Email;

public class CachingTokenProvider: IAsyncRequestHandler
{
    public async Task<TokenProviderRefreshResult> HandleAsync(OAuthCredentials request, CancellationToken cancellationToken)
    {
        TokenProviderRefreshResult token;
        // The lookup uses only User, so once a user is cached, the tokens and expiry carried in
        // later requests for that user are ignored.
        if (!this._tokenCache.TryGetValue(request.User, out token))
        {
            token = new TokenProviderRefreshResult(request.AccessToken, request.RefreshToken, request.ExpireTimeUtc);
            _tokenCache.Add(request.User,token);
        }

        if (!IsExpired(token)) 
            return token;
        
        TokenProviderRefreshResult result = await this._refresher.RefreshAccessTokenAsync(request, cancellationToken);
        // The indexer overwrites the seeded or stale entry; Add would throw here because the key
        // is already present.
        this._tokenCache[request.User] = result;
        return result;
    }

    private bool IsExpired(TokenProviderRefreshResult token)
    {
        DateTime utcNow = DateTime.UtcNow;
        // For example, a token expiring at 12:00:10 counts as expired from 12:00:00. This keeps a
        // token from being handed out just as it lapses.
        DateTime renewFrom = token.ExpiresAt - TimeSpan.FromSeconds(10.0);
        return utcNow >= renewFrom;
    }

    private readonly AccessTokenRefresher _refresher = new AccessTokenRefresher();
    private readonly Dictionary<string, TokenProviderRefreshResult> _tokenCache = new Dictionary<string, TokenProviderRefreshResult>();
}

namespace Gardalor.Email
{
    [Serializable]
    [GardalorSerializableAttribute]
    public class TokenProviderException : GardalorException
    {
        public TokenProviderException() {}
        public TokenProviderException(string message) : base(message) {}
        public TokenProviderException(string message, Exception inner) : base(message, inner) {}
        protected TokenProviderException(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context) : base(info, context) {}
    }
}

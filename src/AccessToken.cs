/*
 * Holds an immutable OAuth access token, its refresh token and an expiry meant as UTC, with value
 * equality over all three, so two instances built from the same data compare equal and hash alike.
 */
using Gardalor;
using System;

public class AccessToken
{
    public AccessToken(string AccessToken, string RefreshToken, DateTime Expiration)
    {
        _access_token = AccessToken;
        _refresh_token = RefreshToken;
        _expiration = Expiration;
    }

    public string Token { get { return _access_token; } }
    public string RefreshToken { get { return _refresh_token; } }
    public DateTime Expiration { get { return _expiration; } }

    private readonly string _access_token;
    private readonly string _refresh_token;
    private readonly DateTime/*UTC*/ _expiration;

    public override bool Equals(object obj)
    {
        AccessToken other = obj as AccessToken;
        if (other == null)
        {
            return false;
        }
        bool isAccessTokenComparisonOk = this.Token == other.Token;
        bool isRefreshTokenComparisonOk = this.RefreshToken == other.RefreshToken;
        bool isExpirationComparisonOk = this.Expiration == other.Expiration;
        return isAccessTokenComparisonOk && isRefreshTokenComparisonOk && isExpirationComparisonOk;
    }

    /// <summary>
    /// Combines the three hashes with XOR; a null Token or RefreshToken throws here, even though
    /// Equals accepts nulls through string ==.
    /// </summary>
    public override int GetHashCode()
    {
        return this.Token.GetHashCode()
            ^ this.RefreshToken.GetHashCode()
            ^ this.Expiration.GetHashCode();
    }
}

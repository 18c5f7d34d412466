/// <summary>
/// Internal reader of auth credentials that can also try to parse a token.
/// </summary>
internal interface ICredentialsReader
{
    IAuthCredentials ReadCredentials();

    bool TryParseToken(out IParsedToken token);
}

/// <summary>
/// Authenticates a user by name and password, checks a pair, or checks that a user is known.
/// </summary>
internal interface IUserAuthenticator
{
    AuthenticationResult Authenticate(string userName, string password);
    bool IsValidPair(string userName, string password);
    bool IsKnownUser(string userName);
}

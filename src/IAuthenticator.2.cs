/// <summary>
/// Authentication contract that returns success as a bool and the resulting credentials through an
/// out parameter.
/// </summary>
public interface IAuthenticator : System.IDisposable
{
    bool Authenticate(IAuthorizer authorizationChecker, IIssueNotifier issueNotifier, AuthorizationParams authorizationParams, out ClientCredentials credentials);
}

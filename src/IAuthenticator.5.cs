/// <summary>
/// Checks connection parameters with the given authorizer, returning success and the resulting
/// credentials through the out parameter.
/// </summary>
public interface IAuthenticator
{
    bool Authenticate
    (
        IAuthorizer authorizationChecker,
        ServerConnection2 authorizationParams,
        out ServerConnection credentials
    );
}

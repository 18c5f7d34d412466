/// <summary>
/// Contract for checking AuthCredentials, reporting success or failure as a boolean.
/// </summary>
public interface IAuthorizer
{
    bool TryAuthorize(AuthCredentials credentials);
}

/// <summary>
/// Checks client credentials once, returning whether authorization succeeded.
/// </summary>
public interface IAuthorizer
{
    bool TryAuthorize(ClientCredentials credentials);
}

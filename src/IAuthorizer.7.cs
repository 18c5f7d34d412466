/// <summary>
/// Single check that returns whether the given client credentials are accepted.
/// </summary>
public interface IAuthorizer
{
    bool TryAuthorize(ClientCredentials credentials);
}

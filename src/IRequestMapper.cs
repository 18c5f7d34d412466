/// <summary>
/// Contract returning a ClientCredentials value mapped from a given ClientCredentials input.
/// </summary>
public interface IRequestMapper
{
    ClientCredentials Map(ClientCredentials credentials);
}

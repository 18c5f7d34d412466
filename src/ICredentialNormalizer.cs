/// <summary>
/// Maps credentials to a normalized form, returned as a new ClientCredentials value.
/// </summary>
public interface ICredentialNormalizer
{
    ClientCredentials Normalize(ClientCredentials credentials);
}

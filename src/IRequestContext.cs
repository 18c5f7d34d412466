/// <summary>
/// Supplies a credential store and a credential normalizer through two accessor methods.
/// </summary>
public interface IRequestContext
{
    ICredentialStore Store();
    ICredentialNormalizer Normalizer();
}

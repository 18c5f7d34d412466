/// <summary>
/// Returns an IResourceLoader from a single parameterless method.
/// </summary>
public interface IResourceProvider
{
    IResourceLoader GetResourceLoader();
}

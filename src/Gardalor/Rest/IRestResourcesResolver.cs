namespace Gardalor.Rest
{
    /// <summary>
    /// A source of REST resources that a plug-in hands to the server; the registry keeps every
    /// registered one for the REST host to collect.
    /// </summary>
    public interface IRestResourcesResolver
    {
    }
}

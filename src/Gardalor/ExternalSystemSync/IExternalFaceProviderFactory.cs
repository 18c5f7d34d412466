namespace Gardalor.ExternalSystemSync
{
    /// <summary>
    /// An external system's factory of face providers, registered by its plugin under the system's id.
    /// </summary>
    public interface IExternalFaceProviderFactory
    {
    }
}

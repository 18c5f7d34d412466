namespace Gardalor.ExternalSystemSync
{
    /// <summary>
    /// An external system's factory of settings controls, registered by its plugin under the system's id.
    /// </summary>
    public interface IExternalSystemSettingsControlFactory
    {
    }
}

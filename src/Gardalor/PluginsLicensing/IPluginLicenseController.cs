namespace Gardalor.PluginsLicensing
{
    /// <summary>
    /// A plugin's own licence: the plugin registers it with the host, the trial-expiry monitor reads it.
    /// </summary>
    public interface IPluginLicenseController
    {
        bool TryGetLicenseInfo(out PluginLicenseInfo licenseInfo);
    }
}

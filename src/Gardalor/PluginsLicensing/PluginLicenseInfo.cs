namespace Gardalor.PluginsLicensing
{
    /// <summary>
    /// The state of a plugin's licence as its controller reports it.
    /// </summary>
    public struct PluginLicenseInfo
    {
        public bool IsTemporaryKey { get; set; }

        public int TimeLeftInDays { get; set; }
    }
}

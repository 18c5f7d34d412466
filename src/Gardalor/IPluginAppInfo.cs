namespace Gardalor
{
    /// <summary>
    /// What the host tells a plugin about the application it runs in (PluginHost.GetAppInfo).
    /// </summary>
    public interface IPluginAppInfo
    {
        string ProductName { get; }

        string Company { get; }

        string Copyright { get; }

        string PluginId { get; }

        string DataFolder { get; }
    }
}

/*
 * Supplies fixed product info for the plugin host, taking Description and Version from the
 * executable's directory and name.
 */
using Gardalor;

public class MacroscopPluginAppInfo : Gardalor.IPluginAppInfo
{
    public string ProductName => "Macroscop";
    public string Description => AppEnvironment.ExecutableDirectory;
    public string Version => AppEnvironment.ExecutableName;
    public string Vendor => ConfigPaths.Vendor;
    public string Copyright => ConfigPaths.Copyright;
}

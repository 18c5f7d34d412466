/// <summary>
/// Builds display strings that begin with the localized ProgramInfo text. FormatFullName appends
/// the plugin name and the product name, each only when non-empty, then "v" and the version. For
/// example, Name "Core" with an empty product name gives the ProgramInfo text, "Core", then "v"
/// plus the version. GetProductInfo appends a name only when it is non-empty, so an empty name
/// yields the bare localized text with no trailing space.
/// </summary>
public static class ProductInfoFormatter
{
    public static string FormatFullName(this IPluginDescriptor plugin, string productName)
    {
        var appName = Localization.Strings.GUI.AutoUpdate.ProgramInfo;
        if (!string.IsNullOrEmpty(plugin.Name) && !string.IsNullOrEmpty(productName))
        {
            return $"{appName} {plugin.Name} {productName} v{plugin.Version}";
        }
        if (!string.IsNullOrEmpty(plugin.Name))
        {
            return $"{appName} {plugin.Name} v{plugin.Version}";
        }
        if (!string.IsNullOrEmpty(productName))
        {
            return $"{appName} {productName} v{plugin.Version}";
        }
        return $"{appName} v{plugin.Version}";
    }
    public static string GetProductInfo(this IPluginDescriptor plugin)
    {
        var name = plugin.Name;
        return plugin.GetProductInfo(name);
    }
    public static string GetProductInfo(this IPluginDescriptor plugin, string name)
    {
        var appName = Localization.Strings.GUI.AutoUpdate.ProgramInfo;
        if (!string.IsNullOrEmpty(name))
        {
            return $"{appName} {name}";
        }
        return appName;
    }
}

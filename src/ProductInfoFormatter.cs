public static class ProductInfoFormatter
{
    /// <summary>
    /// Picks the display form by which of the plugin name and product name are non-empty; the
    /// version is always appended, e.g. "{appName} Foo Bar v1.2".
    /// </summary>
    public static string FormatFullName(this IPluginDescriptor a, string productName)
    {
        var appName = Localization.Strings.GUI.AutoUpdate.ProgramInfo;
        if (!string.IsNullOrEmpty(a.Name) && !string.IsNullOrEmpty(productName))
        {
            return $"{appName} {a.Name} {productName} v{a.Version}";
        }
        if (!string.IsNullOrEmpty(a.Name))
        {
            return $"{appName} {a.Name} v{a.Version}";
        }
        if (!string.IsNullOrEmpty(productName))
        {
            return $"{appName} {productName} v{a.Version}";
        }
        return $"{appName} v{a.Version}";
    }
    public static string GetProductInfo(this IPluginDescriptor a)
    {
        var name = a.Name;
        return a.GetProductInfo(name);
    }
    /// <summary>
    /// Unlike FormatFullName, this never includes the version.
    /// </summary>
    public static string GetProductInfo(this IPluginDescriptor a, string name)
    {
        var appName = Localization.Strings.GUI.AutoUpdate.ProgramInfo;
        if (!string.IsNullOrEmpty(name))
        {
            return $"{appName} {name}";
        }
        return appName;
    }
}

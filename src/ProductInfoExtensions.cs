/*
 * Builds display strings by placing the localized program-info text before product names, with the
 * fixed version "3.6.84" appended to labels.
 */
using Gardalor;
using Gardalor.Config;

public static class ProductInfoExtensions
{
    private const string ProductVersion = "3.6.84";

    /// <summary>
    /// Null or empty parts are left out. With Name "A" and extraName "B" the result is
    /// "&lt;info&gt; A B v3.6.84"; with only extraName "B" it is "&lt;info&gt; B v3.6.84"; with
    /// neither it is "&lt;info&gt; v3.6.84".
    /// </summary>
    public static string FormatProductLabel(this EndpointSettings productTypeInfo, string extraName)
    {
        var programInfo = Localization.Strings.GUI.AutoUpdate.ProgramInfo;

        if (!string.IsNullOrEmpty(productTypeInfo.Name) && !string.IsNullOrEmpty(extraName))
        {
            return string.Format("{0} {1} {2} v{3}", programInfo, productTypeInfo.Name, extraName, ProductVersion);
        }

        if (!string.IsNullOrEmpty(productTypeInfo.Name))
        {
            return string.Format("{0} {1} v{2}", programInfo, productTypeInfo.Name, ProductVersion);
        }

        if (!string.IsNullOrEmpty(extraName))
        {
            return string.Format("{0} {1} v{2}", programInfo, extraName, ProductVersion);
        }

        return string.Format("{0} v{1}", programInfo, ProductVersion);
    }

    public static string FormatProgramInfo(this EndpointSettings productTypeInfo)
    {
        return FormatProgramInfo(productTypeInfo, productTypeInfo.Name);
    }

    /// <summary>
    /// Only productTypeName is used, so any name, such as a server's, gets its own label. A null or
    /// empty name yields the bare program-info text.
    /// </summary>
    public static string FormatProgramInfo(this EndpointSettings productTypeInfo, string productTypeName)
    {
        var programInfo = Localization.Strings.GUI.AutoUpdate.ProgramInfo;

        if (!string.IsNullOrEmpty(productTypeName))
        {
            return string.Format("{0} {1}", programInfo, productTypeName);
        }

        return programInfo;
    }
}

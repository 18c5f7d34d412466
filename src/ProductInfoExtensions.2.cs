/*
 * Builds display strings from the localized program-info text, an optional product-type name and
 * optional extra text.
 */
using Gardalor;

public static class ProductInfoExtensions
{
    public static string GetProductTitle(this ArchiveRequestSource productType,
        string additionalInfo)
    {
        var programInfo = Localization.Strings.GUI.AutoUpdate.ProgramInfo;
        // Empty or null parts are left out, along with their space. For example, Name "Ultra" with
        // additionalInfo "x" gives "<ProgramInfo> Ultra x v3.5.34", and a blank Name with a blank
        // additionalInfo gives "<ProgramInfo> v3.5.34".
        if (!string.IsNullOrEmpty(productType.Name) && !string.IsNullOrEmpty(additionalInfo))
        {
            return string.Format("{0} {1} {2} v{3}",
                programInfo, productType.Name, additionalInfo, "3.5.34");
        }
        if (!string.IsNullOrEmpty(productType.Name))
        {
            return string.Format("{0} {1} v{2}",
                programInfo, productType.Name, "3.5.34");
        }
        if (!string.IsNullOrEmpty(additionalInfo))
        {
            return string.Format("{0} {1} v{2}",
                programInfo, additionalInfo, "3.5.34");
        }
        return string.Format("{0} v{1}",
            programInfo, "3.5.34");
    }

    public static string GetProductInfo(this ArchiveRequestSource productType)
    {
        string title = productType.Name;
        // This uses the product type's own Name as the title.
        return GetProductInfo(productType, title);
    }

    public static string GetProductInfo(this ArchiveRequestSource productType, string title)
    {
        var info = Localization.Strings.GUI.AutoUpdate.ProgramInfo;
        // With no title, only the localized program info is returned, with no trailing space.
        if (!string.IsNullOrEmpty(title))
        {
            return string.Format("{0} {1}", info, title);
        }
        return info;
    }
}


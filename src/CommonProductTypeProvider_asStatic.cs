using Gardalor;

public static class ProductInfoExtensions
{
    /// <summary>
    /// Builds "&lt;program info&gt; [name] [additional info] v&lt;version&gt;", leaving out
    /// whichever parts are null or empty. For example, Ultra with "x" gives "&lt;info&gt; Ultra x
    /// v3.5.34". Lite has an empty name, so only the additional info appears.
    /// </summary>
    public static string GetProductTitle(this ArchiveRequestSource productType,
        string additionalInfo)
    {
        var programInfo = Localization.Strings.GUI.AutoUpdate.ProgramInfo;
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
        return GetProductInfo(productType, title);
    }

    /// <summary>
    /// Returns the program info alone when title is null or empty.
    /// </summary>
    public static string GetProductInfo(this ArchiveRequestSource productType, string title)
    {
        var info = Localization.Strings.GUI.AutoUpdate.ProgramInfo;
        if (!string.IsNullOrEmpty(title))
        {
            return string.Format("{0} {1}", info, title);
        }
        return info;
    }
}


/// <summary>
/// Static access point for code that cannot take these services through a constructor. Initialize
/// must run before any getter is used.
/// </summary>
public static class ProductTypeAccessor
{
    static IRequestFactory _productTypeComparer;
    static IProductTypeProvider _productTypeProvider;

    public static ArchiveRequestSource ProductType
    {
        get
        {
            // Throws instead of returning null, so a missing Initialize shows up at the first
            // access rather than later.
            if (_productTypeProvider == null || _productTypeProvider.ProductType == null)
            {
                throw new GardalorException("ProductTypeProvider не проинициализирован.");
            }

            return _productTypeProvider.ProductType;
        }
    }

    public static IRequestFactory ProductTypeComparer
    {
        get
        {
            if (_productTypeComparer == null)
            {
                throw new GardalorException("ProductTypeComparer не проинициализирован.");
            }

            return _productTypeComparer;
        }
    }

    public static DisabledFeaturesInfo DisabledFeaturesInfo
    {
        get
        {
            if (_productTypeProvider == null || _productTypeProvider.DisabledFeaturesInfo == null)
            {
                throw new GardalorException("ProductTypeProvider не проинициализирован.");
            }

            return _productTypeProvider.DisabledFeaturesInfo;
        }
    }

    /// <summary>
    /// Calling this again replaces both references. Every later static read then sees the new
    /// instances.
    /// </summary>
    public static void Initialize(IMcLogger logger, IProductTypeProvider productTypeProvider,
        IRequestFactory productTypeComparer)
    {
        _productTypeProvider = productTypeProvider;
        _productTypeComparer = productTypeComparer;

        string message = string.Format("NetworkProtocolVersion: {0} \n", "1.12") +
                         string.Format("ProductType_Version: {0}", "3.5.34");
        logger.LogInfo(message);
    }
}

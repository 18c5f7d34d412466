using Gardalor;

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

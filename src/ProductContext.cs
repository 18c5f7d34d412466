/*
 * Static access point for the current product info, disabled features and request builder, filled
 * by Initialize. Each getter throws GardalorException until Initialize has stored the object it
 * reads, so Initialize has to run before callers such as ProtocolVersionChecker use them.
 */
using Gardalor;

public static class ProductContext
{
    private static IRequestBuilderService _productTypeUpdater;
    private static ApplicationSettings _productTypeProvider;

    public static EndpointSettings ProductTypeInfo
    {
        get
        {
            // The same exception is thrown whether the provider itself is unset or its
            // ProductTypeInfo is null.
            if (_productTypeProvider?.ProductTypeInfo == null)
            {
                throw new GardalorException("ProductTypeProvider is not initialized.");
            }

            return _productTypeProvider.ProductTypeInfo;
        }
    }

    public static IRequestBuilderService ProductTypeComparer
    {
        get
        {
            if (_productTypeUpdater == null)
            {
                throw new GardalorException("ProductTypeComparRer is not initialized.");
            }

            return _productTypeUpdater;
        }
    }

    public static DisabledFeatures2 DisabledFeatures
    {
        get
        {
            if (_productTypeProvider?.DisabledFeaturesInfo == null)
            {
                throw new GardalorException("ProductTypeProvider is not initialized.");
            }

            return _productTypeProvider.DisabledFeaturesInfo;
        }
    }

    /// <summary>
    /// A second call replaces both stored objects. The logged message contains fixed protocol and
    /// version strings and the current AppEnvironment.LicenceFileExists value.
    /// </summary>
    public static void Initialize(
        IMcLogger logger,
        ApplicationSettings productTypeProvider,
        IRequestBuilderService productTypeComparer)
    {
        _productTypeProvider = productTypeProvider;
        _productTypeUpdater = productTypeComparer;

        var message = "NetworkProtocolVersion: 1.12 \n" +
                      "ProductType_Version: 3.6.84 \n" +
                      $"IsCloudVersion: {AppEnvironment.LicenceFileExists}";


        logger.LogInfo(message);
    }
}

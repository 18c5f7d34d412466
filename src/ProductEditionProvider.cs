/*
 * Reports the product edition from the common config, re-reading it on every property access
 * without caching. Lite is returned when no config exists yet, instead of calling GetCommonConfig.
 */
using Gardalor;
using Gardalor.Config;
using Gardalor.ConfigProviding;

public class ProductEditionProvider : IService, IProductEditionProvider
{
    private readonly ICommonConfigReader _commonConfigReader;

    public ProductEditionProvider(ICommonConfigReader commonConfigReader)
    {
        _commonConfigReader = commonConfigReader;
    }

    #region Implementation of IProductEditionProvider

    public ProductEditions ProductEdition
    {
        get
        {
            if (!_commonConfigReader.ConfigExists)
                return ProductEditions.Lite;
            return _commonConfigReader.GetCommonConfig().ProductEdition;
        }
    }

    #endregion
}

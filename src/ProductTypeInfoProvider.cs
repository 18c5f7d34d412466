/*
 * Resolves the EndpointSettings for the current product edition and passes the disabled-feature
 * flags through unchanged from their source.
 */
using System.Collections.Generic;
using Gardalor;
using Gardalor.Config;

internal class ProductTypeInfoProvider : IService, ApplicationSettings
{
    private readonly IProductEditionProvider _productTypeProvider;
    private readonly IDisabledFeaturesSource _disabledFeaturesSource;

    /// <summary>
    /// Ultra2019, Develop and Ultra each get a separate UltraEditionName instance. An edition with
    /// no entry makes ProductTypeInfo throw KeyNotFoundException.
    /// </summary>
    private readonly Dictionary<ProductEditions, EndpointSettings> _productTypeInfos = new Dictionary<ProductEditions, EndpointSettings>
    {
        [ProductEditions.Lite] = new EmptyEditionName(),
        [ProductEditions.Ultra2019] = new UltraEditionName(),
        [ProductEditions.Develop] = new UltraEditionName(),
        [ProductEditions.Enterprise] = new EnterpriseEditionName(),
        [ProductEditions.Ultra] = new UltraEditionName()
    };

    public ProductTypeInfoProvider(IProductEditionProvider productTypeProvider, IDisabledFeaturesSource disabledFeaturesSource)
    {
        _productTypeProvider = productTypeProvider;
        _disabledFeaturesSource = disabledFeaturesSource;
    }

    public DisabledFeatures2 DisabledFeaturesInfo => _disabledFeaturesSource.DisabledFeaturesInfo;

    /// <summary>
    /// The edition is fetched from the provider on every access, so the result follows whatever
    /// edition that provider currently reports.
    /// </summary>
    public EndpointSettings ProductTypeInfo => _productTypeInfos[ProductEdition];

    private ProductEditions ProductEdition => _productTypeProvider.ProductEdition;
}

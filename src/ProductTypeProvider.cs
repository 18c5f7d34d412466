using System;
using System.Threading;
using Gardalor;
using Config = Gardalor.Config;
using ConfigProviding = Gardalor.ConfigProviding;

/// <summary>
/// Maps the installed edition to the product type object that supplies its display name and
/// disabled-feature flags.
/// </summary>
class ProductTypeProvider : IService, IProductTypeProvider
{
    readonly IProductEditionService _productEditionService;
    readonly IDisabledFeaturesProvider _disabledFeaturesProvider;

    /// <summary>
    /// Develop maps to the Ultra product type, so it shows the same name. An edition with no entry
    /// here makes ProductType throw KeyNotFoundException.
    /// </summary>
    readonly System.Collections.Generic.Dictionary<Config.ProductEditions, ArchiveRequestSource> _productTypeInfos =
        new System.Collections.Generic.Dictionary<Config.ProductEditions, ArchiveRequestSource>
        {
            {Config.ProductEditions.Lite, new LiteProductType()},
            {Config.ProductEditions.Ultra2019, new UltraProductType()},
            {Config.ProductEditions.Develop, new UltraProductType()},
            {Config.ProductEditions.Enterprise, new EnterpriseProductType()},
            {Config.ProductEditions.Ultra, new UltraProductType()}
        };

    public ProductTypeProvider(IProductEditionService productEditionService, IDisabledFeaturesProvider disabledFeaturesProvider)
    {
        _productEditionService = productEditionService;
        _disabledFeaturesProvider = disabledFeaturesProvider;
    }

    public DisabledFeaturesInfo DisabledFeaturesInfo
    {
        get { return _disabledFeaturesProvider.DisabledFeaturesInfo; }
    }

    public ArchiveRequestSource ProductType
    {
        // Reads the edition on every call. The edition itself is cached by the edition service, so
        // the result does not change after the first read.
        get { return _productTypeInfos[ProductEdition]; }
    }

    Config.ProductEditions ProductEdition
    {
        get { return _productEditionService.ProductEdition; }
    }
}

/*
 * Picks the config updater that matches the current product edition, and exposes a single
 * ProductInfoDataProvider instance created with this object.
 */
using System.Collections.Generic;
using Gardalor;
using Gardalor.Config;

public class UpgraderProvider : IService, IEditionUpgraderProvider
{
    /// <summary>
    /// Ultra2019 and Ultra use separate UltraEditionUpgrader instances. An edition with no entry
    /// makes Upgrader throw KeyNotFoundException.
    /// </summary>
    private readonly Dictionary<ProductEditions, IConfigUpdater> _productEditions = new Dictionary<ProductEditions, IConfigUpdater>
    {
        [ProductEditions.Lite] = new LiteEditionUpdater(),
        [ProductEditions.Ultra2019] = new UltraEditionUpgrader(),
        [ProductEditions.Enterprise] = new EnterpriseEditionUpdater(),
        [ProductEditions.Ultra] = new UltraEditionUpgrader(),
    };

    private readonly IConfigUpdater2 _productInfoDataProvider = new ProductInfoDataProvider();

    public UpgraderProvider(IProductEditionProvider productTypeProvider)
    {
        ProductTypeProvider = productTypeProvider;
    }

    private IProductEditionProvider ProductTypeProvider { get; }

    /// <summary>
    /// The edition is read from the provider on each access rather than stored here.
    /// </summary>
    public IConfigUpdater Upgrader => _productEditions[ProductEdition];

    public IConfigUpdater2 ProductInfoDataProvider => _productInfoDataProvider;

    private ProductEditions ProductEdition => ProductTypeProvider.ProductEdition;
}

/*
 * Maps the product edition to a fixed DisabledFeaturesInfo. The edition is read from the edition
 * service on every call, so a change there takes effect without rebuilding the provider. Lite gets
 * its own set, and both Ultra editions get the set with nothing disabled.
 */
using System.Collections.Generic;

internal class DisabledFeaturesInfoProvider : Gardalor.IService, IDisabledFeaturesProvider {
    private readonly IProductEditionService _productEditionService;

    /// <summary>
    /// Each instance is created once per provider and returned to every caller.
    /// </summary>
    private readonly Dictionary<Gardalor.Config.ProductEditions, DisabledFeaturesInfo> _disabledFeaturesInfos
        = new Dictionary<Gardalor.Config.ProductEditions, DisabledFeaturesInfo>()
        {
            { Gardalor.Config.ProductEditions.Lite, new LiteDisabledFeaturesInfo() },
            { Gardalor.Config.ProductEditions.Ultra2019, new NoDisabledFeaturesInfo() },
            { Gardalor.Config.ProductEditions.Ultra, new NoDisabledFeaturesInfo() }
        };

    public DisabledFeaturesInfoProvider(IProductEditionService productEditionService) {
        this._productEditionService = productEditionService;
    }

    public DisabledFeaturesInfo GetByEdition() {
        // An edition without an entry makes the indexer throw KeyNotFoundException, so each new
        // edition needs a row in the table.
        return _disabledFeaturesInfos[ProductEdition];
    }

    public DisabledFeaturesInfo DisabledFeaturesInfo => GetByEdition();

    Gardalor.Config.ProductEditions ProductEdition => _productEditionService.ProductEdition;
}

/*
 * Works out this server's product edition and its set of disabled features from the single-server
 * configuration, reading each one once, lazily, and keeping the result. If a read fails, the
 * exception is logged and a fallback is returned instead: the Lite edition, or an
 * AllDisabledFeaturesInfo. ProductEditionUpdater asks IProductEditionService for the edition and
 * picks the matching config updater.
 */
using System;
using System.Threading;
using Gardalor;
using Config = Gardalor.Config;
using ConfigProviding = Gardalor.ConfigProviding;

public class ProductEditionProvider : IService, IProductEditionService
{
    readonly Lazy<Config.ProductEditions> _lazy;
    readonly ConfigProviding.ISingleServerConfigReader _singleServerConfigReader;

    public ProductEditionProvider(ConfigProviding.ISingleServerConfigReader singleServerConfigReader)
    {
        _singleServerConfigReader = singleServerConfigReader;
        // ExecutionAndPublication runs the read at most once, even when the first accesses happen
        // on several threads at the same time. The factory catches its own exceptions, so a
        // fallback value is also kept for the life of this instance.
        _lazy = new Lazy<Config.ProductEditions>(ReadProductEditionFromSingleServerConfig, LazyThreadSafetyMode.ExecutionAndPublication);
    }

    public Config.ProductEditions ProductEdition 
    {
        get { return _lazy.Value; }
    }

    Config.ProductEditions ReadProductEditionFromSingleServerConfig()
    {
        try
        {
            // The server id selects this server's own entry in the config, and its LicParams
            // supply the edition.
            var selfServerId = _singleServerConfigReader.TryGetServerId();
            return _singleServerConfigReader.TryGetSingleServerConfig()
                .Config
                .GetServer(selfServerId)
                .LicParams.ProductEdition;
        }
        catch (System.Exception ex)
        {
            ErrorLogger.LogError(ex, "A90C45F1-6002-494E-9CD6-D7B768004F45");
        }

        // This is reached only after a logged exception, so any read failure makes this server
        // Lite.
        return Config.ProductEditions.Lite;
    }
}

public class ProductEditionUpdater : IService, IEditionUpdaterProvider
{
    readonly IProductEditionService _productEditionService;

    /// <summary>
    /// Ultra2019 and Ultra both map to an UltraEditionUpdate. Each updater instance is created once
    /// per ProductEditionUpdater and reused on every call.
    /// </summary>
    readonly System.Collections.Generic.Dictionary<Config.ProductEditions, IConfigUpdater> _productEditions =
        new System.Collections.Generic.Dictionary<Config.ProductEditions, IConfigUpdater>
        {
            {Config.ProductEditions.Lite, new LiteEditionUpdate()},
            {Config.ProductEditions.Ultra2019, new UltraEditionUpdate()},
            {Config.ProductEditions.Enterprise, new EnterpriseEditionUpdate()},
            {Config.ProductEditions.Ultra, new UltraEditionUpdate()}
        };

    public ProductEditionUpdater(IProductEditionService productEditionService)
    {
        _productEditionService = productEditionService;
    }

    public IConfigUpdater EditionUpdater
    {
        // The dictionary indexer throws KeyNotFoundException for an edition missing from the map
        // above.
        get { return _productEditions[ProductEdition]; }
    }

    Config.ProductEditions ProductEdition
    {
        get { return _productEditionService.ProductEdition; }
    }
}

public class DisabledFeaturesProvider : IService, IDisabledFeaturesProvider
{
    readonly Lazy<DisabledFeaturesInfo> _disabledFeaturesInfo;
    readonly ConfigProviding.ISingleServerConfigReader _singleServerConfigReader;

    public DisabledFeaturesProvider(ConfigProviding.ISingleServerConfigReader singleServerConfigReader)
    {
        _singleServerConfigReader = singleServerConfigReader;

        _disabledFeaturesInfo = new Lazy<DisabledFeaturesInfo>(ReadDisabledFeaturesInfoFromSingleServerConfig,
            LazyThreadSafetyMode.ExecutionAndPublication);
    }

    public DisabledFeaturesInfo DisabledFeaturesInfo
    {
        get { return _disabledFeaturesInfo.Value; }
    }

    DisabledFeaturesInfo ReadDisabledFeaturesInfoFromSingleServerConfig()
    {
        try
        {
            // The same lookup path as the edition read. This server's LicParams are turned into a
            // DisabledFeaturesInfo.
            var selfServerId = _singleServerConfigReader.TryGetServerId();

            return Gardalor.Config.LicParamsExtension.GetDisabledFeaturesInfo(_singleServerConfigReader.TryGetSingleServerConfig()
                .Config.GetServer(selfServerId)
                .LicParams);
        }
        catch (System.Exception ex)
        {
            ErrorLogger.LogError(ex, "A303A7A5-154F-4D51-84E2-55C5334C02EA");
        }

        // This fallback reports every feature as disabled.
        return new AllDisabledFeaturesInfo();
    }
}

/*
 * Supplies this server's product edition, read once on first use from the license parameters of
 * its entry in the single-server config. If that read throws, the exception is logged and Lite is
 * used instead.
 */
using System;
using Gardalor;
using Gardalor.Config;
using Gardalor.ConfigProviding;

/// <summary>
/// Провайдер типа инсталяции для общего случая.
/// </summary>
public class LazyProductEditionProvider : IService, IProductEditionProvider
{
    private readonly Lazy<ProductEditions> _lazy;
    private readonly ISingleServerConfigReader _singleServerConfigReader;

    public LazyProductEditionProvider(ISingleServerConfigReader singleServerConfigReader)
    {
        _singleServerConfigReader = singleServerConfigReader;
        // The reader runs at most once, even with concurrent first callers. Since it catches its
        // own exceptions, a Lite fallback stays cached for the lifetime of this instance.
        _lazy = new Lazy<ProductEditions>(
            ReadProductEditionFromSingleServerConfig,
            System.Threading.LazyThreadSafetyMode.ExecutionAndPublication);
    }

    public ProductEditions ProductEdition => _lazy.Value;

    private ProductEditions ReadProductEditionFromSingleServerConfig()
    {
        try
        {
            var serverId = _singleServerConfigReader.TryGetServerId();

            return _singleServerConfigReader
                .TryGetSingleServerConfig()
                .Config
                .GetServer(serverId)
                .LicParams
                .ProductEdition;
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "A90C45F1-6002-494E-9CD6-D7B768004F45");
        }

        return ProductEditions.Lite;
    }
}

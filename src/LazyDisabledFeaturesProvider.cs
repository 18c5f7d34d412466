/*
 * Supplies this server's disabled-feature flags, read once on first use from the license
 * parameters of its entry in the single-server config. A failure while reading is logged and
 * replaced by an EnabledFeatureFlags instance.
 */
using System;
using Gardalor;
using Gardalor.Config;
using Gardalor.ConfigProviding;

public class LazyDisabledFeaturesProvider : IService, IDisabledFeaturesSource
{
    private readonly Lazy<DisabledFeatures2> _lazy;
    private readonly ISingleServerConfigReader _singleServerConfigReader;

    public LazyDisabledFeaturesProvider(ISingleServerConfigReader singleServerConfigReader)
    {
        _singleServerConfigReader = singleServerConfigReader;
        // ExecutionAndPublication runs the reader at most once, even with concurrent first
        // callers. Because the reader catches its own exceptions, the fallback value is cached as
        // well and the config is not read again.
        _lazy = new Lazy<DisabledFeatures2>(
            ReadDisabledFeaturesFromSingleServerConfig,
            System.Threading.LazyThreadSafetyMode.ExecutionAndPublication);
    }

    public DisabledFeatures2 DisabledFeaturesInfo => _lazy.Value;

    private DisabledFeatures2 ReadDisabledFeaturesFromSingleServerConfig()
    {
        try
        {
            var serverId = _singleServerConfigReader.TryGetServerId();

            var licParams = _singleServerConfigReader
                .TryGetSingleServerConfig()
                .Config
                .GetServer(serverId)
                .LicParams;

            return LicParamsExtension.GetDisabledFeaturesInfo(licParams);
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "A303A7A5-154F-4D51-84E2-55C5334C02EA");
        }

        return new EnabledFeatureFlags();
    }
}

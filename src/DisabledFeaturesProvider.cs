/*
 * Supplies the disabled-feature set merged from every server's license parameters in the common
 * config, building it on first request and caching it. A server-change event from the config
 * reader rebuilds the cache. Failures during that rebuild are logged and the previous value is
 * kept. A missing config on first request throws ConfigStorageException and leaves the cache null,
 * so the next call retries.
 */
using System.Linq;
using Gardalor;
using Gardalor.ConfigProviding;
using Gardalor.Config;
using System;

public class DisabledFeaturesProvider : IService, IDisabledFeaturesSource
{
    #region Fields

    private readonly ICommonConfigReader _commonConfigReader;
    private DisabledFeatures _disabledFeatures;

    #endregion

    #region .ctor

    public DisabledFeaturesProvider(ICommonConfigReader commonConfigReader)
    {
        _commonConfigReader = commonConfigReader;
        // The event subscription holds a reference to this provider for as long as the reader
        // keeps the handler.
        _commonConfigReader.ConfigOnServerChanged += CommonConfigReaderOnConfigOnServerChanged;
    }

    #endregion

    #region Implementation of IDisabledFeaturesSource

    public DisabledFeatures2 DisabledFeatures()
    {
        if (_disabledFeatures == null)
        {
            _disabledFeatures = GetPack();
        }
        return _disabledFeatures;
    }

    #endregion

    #region Private methods

    private DisabledFeatures GetPack()
    {
        if (!_commonConfigReader.ConfigExists)
            throw new ConfigStorageException("Appeal to empty disabledfeaturesinfo");
        return DisabledFeaturesExtensions.Merge(_commonConfigReader.GetCommonConfig().Servers.Select(x => x.LicParams.GetDisabledFeaturesInfo()));
    }

    private void CommonConfigReaderOnConfigOnServerChanged()
    {
        try
        {
            _disabledFeatures = GetPack();
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "Error while update features info (8013EC10-5F7A-4F15-9BB5-32FB0055ED0C)");
        }
    }

    #endregion
}

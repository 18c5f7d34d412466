/*
 * Holds the outcome of fetching common configuration from the cloud: the config itself (possibly
 * null), a warning flag with its message, and an enabled switch. None of the three shared
 * instances holds a config. Only Enabled reports IsEnabled, and only NoServersToReceive carries a
 * warning. No constructor sets IsEnabled, so new instances report false; the private setter is
 * reached only through the Enabled initializer.
 */
using Gardalor.CloudIntegration.Common;
using Gardalor.Config;

public class CloudConfigInfo
{
    public static readonly CloudConfigInfo Disabled = new CloudConfigInfo(null);
    public static readonly CloudConfigInfo NoServersToReceive = new CloudConfigInfo(null, CloudConfigReceivingWarnings.NoOneServersToReceive);
    public static readonly CloudConfigInfo Enabled = new CloudConfigInfo(null) {IsEnabled = true};

    private bool _isEnabled;
    private readonly CloudConfigReceivingWarnings _warnings;
    private readonly string _warningMessage;

    /// <summary>
    /// An omitted message defaults to empty, matching the one-argument constructor, so
    /// WarningMessage is null only if null is passed in.
    /// </summary>
    public CloudConfigInfo(
        Gardalor.Config.CommonConfig commonConfig,
        CloudConfigReceivingWarnings warnings,
        string warningMessage =
            "")
    {
        CommonConfig = commonConfig;
        _warnings = warnings;
        _warningMessage = warningMessage;
    }

    public CloudConfigInfo(
        Gardalor.Config.CommonConfig commonConfig)
    {
        CommonConfig = commonConfig;
        _warnings = CloudConfigReceivingWarnings.None;
        _warningMessage = string.Empty;
    }


    public bool HasCommonConfig
    {
        get { return CommonConfig != null; }
    }

    public bool IsEnabled
    {
        get { return _isEnabled; }
        private set { _isEnabled = value; }
    }

    public CloudConfigReceivingWarnings Warnings
    {
        get { return _warnings; }
    }

    public string WarningMessage
    {
        get { return _warningMessage; }
    }

    public Gardalor.Config.CommonConfig CommonConfig { get; }
}

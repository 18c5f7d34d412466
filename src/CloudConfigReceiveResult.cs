/*
 * Carries the outcome of receiving a common configuration from the cloud: the config if one
 * arrived, a warning code with an optional message, and a rejected flag. Three shared instances
 * cover the outcomes that bring no config.
 */
using Gardalor.CloudIntegration.Common;
using Gardalor.Config;

public class CloudConfigReceiveResult
{
    private bool _isRejected;

    /// <summary>
    /// Empty, NoServers and Rejected all hold a null config, so HasConfig is false for each of
    /// them, and only Rejected sets IsRejected.
    /// </summary>
    public static readonly CloudConfigReceiveResult Empty =
        new CloudConfigReceiveResult(null);

    public static readonly CloudConfigReceiveResult NoServers =
        new CloudConfigReceiveResult(null, CloudConfigReceivingWarnings.NoOneServersToReceive);

    public static readonly CloudConfigReceiveResult Rejected =
        new CloudConfigReceiveResult(null) {IsRejected = true};

    public CommonConfig CommonConfig { get; }

    private readonly CloudConfigReceivingWarnings _warnings;
    private readonly string _warningMessage;

    public CloudConfigReceiveResult(CommonConfig commonConfig, CloudConfigReceivingWarnings warnings,
        string warningMessage = "")
    {
        CommonConfig = commonConfig;
        _warnings = warnings;
        _warningMessage = warningMessage;
    }

    public CloudConfigReceiveResult(CommonConfig commonConfig)
    {
        CommonConfig = commonConfig;
        _warnings = CloudConfigReceivingWarnings.None;
        _warningMessage = string.Empty;
    }

    public bool HasConfig => CommonConfig != null;

    public bool IsRejected
    {
        get { return _isRejected; }
        // Set only through the object initializer of Rejected.
        private set { _isRejected = value; }
    }

    public CloudConfigReceivingWarnings Warnings => _warnings;

    public string WarningMessage => _warningMessage;
}

/*
 * Decides whether a camera model is dropped. It looks up the model's channel in the channels
 * configuration and stores it on the model. It then looks up that channel's device type among the
 * plugin host's registered device types and copies the brand name onto the model. A failure at
 * either lookup excludes the model (true), and a model that passes both is kept (false) with both
 * properties filled.
 */
using System;
using Gardalor.Config;
using Gardalor.IpDevices.Registration;

/// <summary>
/// Добавляет информацию о камере в модель <see cref="T:CameraModel"/>
/// </summary>
internal sealed class CameraExclusionRule : ObjectRule
{
    private readonly ChannelsConfig _channelsConfig;

    public CameraExclusionRule(ChannelsConfig channelsConfig)
    {
        if (channelsConfig == null)
        {
            throw new ArgumentNullException("channelsConfig");
        }
        this._channelsConfig = channelsConfig;
    }

    public override Boolean ShouldExclude(ObjectModel2 model)
    {
        // The cast throws if the model is not a CameraModel; the rule factory registers this rule
        // only for that type.
        CameraModel camera = (CameraModel)(Object)model;
        SecChannel channel = this._channelsConfig.GetChannel(camera.ChannelId);
        // The channel is stored before the null check, so an excluded camera is left with a null
        // SecChannel.
        camera.SecChannel = channel;
        if (camera.SecChannel == null)
        {
            LogHost.LogDebug("The object will not be created, the specified camera is missing in the configuration");
            return true;
        }
        DevType_RegInfo regInfo;
        // A channel that exists but whose device type is not registered still excludes the model.
        if (!ApplicationHost.PluginHost.DevTypes.TryGetValue(camera.SecChannel.DevTypeId, out regInfo))
        {
            LogHost.LogDebug("The object will not be created, the specified camera is missing in the configuration");
            return true;
        }
        String brandName = regInfo.DevTypeBrandName;
        camera.DevTypeBrandName = brandName;
        return false;
    }
}

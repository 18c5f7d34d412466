/*
 * Decides whether an input/output model is dropped. It looks up the model's channel in the
 * channels configuration, then that channel's device type in the plugin host. Both results are
 * stored on the model, and the model is excluded (true) if either lookup fails.
 */
using System;
using Gardalor.Config;
using Gardalor.IpDevices.Registration;

/// <summary>
/// Проверяет наличие входа/выхода в конфигурации, устанавливает <see cref="P:IoModel.DevTypeBrandName"/>
/// </summary>
internal sealed class IoExclusionRule : ObjectRule
{
    private readonly ChannelsConfig _channelsConfig;
    public IoExclusionRule(ChannelsConfig channelsConfig)
    {
        this._channelsConfig = channelsConfig;
    }

    public override Boolean ShouldExclude(ObjectModel2 model)
    {
        IoModel io = (IoModel)(Object)model;
        SecChannel channel = this._channelsConfig.GetChannel(io.ChannelId);
        // Stored before the check, so an excluded model keeps a null SecChannel.
        io.SecChannel = channel;
        if (io.SecChannel == null)
        {
            LogHost.LogDebug("The object will not be created, the specified camera is missing in the configuration");
            return true;
        }

        DevType_RegInfo regInfo;
        // A channel found in the configuration is still excluded when its device type is not
        // registered with the plugin host.
        if (!ApplicationHost.PluginHost.DevTypes.TryGetValue(io.SecChannel.DevTypeId, out regInfo))
        {
            LogHost.LogDebug("The object will not be created, the brand model is missing in the configuration");
            return true;
        }
        String brandName = regInfo.DevTypeBrandName;
        // The brand name is set only on success, so excluded models keep their previous value.
        io.DevTypeBrandName = brandName;
        return false;
    }
}

/*
 * Supplies live camera channels through an injected channel provider. Capability queries get fixed
 * answers: no remote access, no playback, no cloud hosting, and live view always available. Only
 * the videowall check reads configuration.
 */
using System;
using System.Linq;
using Gardalor;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;

public class RealTimeChannelService : IService, IRealTimeChannelProvider
{
    private readonly ICommonConfigReader _commonConfigReader;
    private readonly IRtChannelsProvider _rtChannelsProvider;

    public virtual bool SupportsRemoteAccess()
    {
        return false;
    }

    public bool IsPlaybackSupported()
    {
        return false;
    }

    public bool IsLiveViewAlwaysAvailable()
    {
        return true;
    }

    public bool HasVideowallConfigAccess()
    {
        // Without a common config there is no access. Otherwise access is granted if any user
        // group may configure the videowall.
        if (!_commonConfigReader.ConfigExists)
            return false;

        return _commonConfigReader.GetCommonConfig().UserGroups.Any
            (userGroup => userGroup.CanConfigureVideowall);
    }
 
    public bool IsHostedInCloud
    {
        get { return false; }
    }

    public RealTimeChannelService(ICommonConfigReader commonConfigReader,
        IRtChannelsProvider rtChannelsProvider)
    {
        _commonConfigReader = commonConfigReader;
        _rtChannelsProvider = rtChannelsProvider;
    }

    public RealTimeCameraChannel GetRtChannel(Guid channelId, 
        AuthInfo authInfo)
    {
        // The auth info is not consulted; the lookup goes straight to the provider by channel id.
        return _rtChannelsProvider.GetRealTimeCameraChannel(channelId);
    }

    public string NormalizeChannelName(string name)
    {
        return name;
    }

    public string NormalizeServerName(string name)
    {
        return name;
    }
}

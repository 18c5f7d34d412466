/*
 * Tracks per-channel connection state against the video analytics server each channel is bound to.
 * The constructor seeds every bound channel from config as connected. SetConnected and
 * GetOrAddConnected then update or add entries by channel id, and the two aggregate queries filter
 * entries by server id.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Состояние подключения каналов через серверы видеоаналитики
/// </summary>
public class ChannelConnectionTracker
{
    private readonly Gardalor.Config.IChannelsConfigReader _channelsConfigReader;
    private readonly Dictionary<Guid, CameraConnectedState> _isProxyConnected = new System.Collections.Generic.Dictionary<Guid, CameraConnectedState>();

    public ChannelConnectionTracker(Gardalor.Config.IChannelsConfigReader channelsConfigReader)
    {
        _channelsConfigReader = channelsConfigReader;
        // Channels with an empty server id are skipped and stay untracked until added later.
        var configs = _channelsConfigReader.GetAllConfigs().Where(x => x.Bindings.VideoAnalyticsServerId != Guid.Empty);
        foreach (var config in configs)
        {
            var videoAnalyticsServerId = config.Bindings.VideoAnalyticsServerId;
            var channelId = config.ChDef.Id;
            var cameraConnectedState = new CameraConnectedState(videoAnalyticsServerId, true);
            // Add throws if two configs share a channel id.
            _isProxyConnected.Add(channelId, cameraConnectedState);                
        }
    }

    public void SetConnected(Guid channelId, Guid videoAnalyticsServerId, bool isConnected)
    {
        if (!_isProxyConnected.ContainsKey(channelId))
        {
            var cameraConnectedState = new CameraConnectedState(videoAnalyticsServerId, isConnected);
            _isProxyConnected[channelId] = cameraConnectedState;
        }
        else
            _isProxyConnected[channelId].IsConnected = isConnected;
    }

    public bool GetOrAddConnected(Guid channelId, Guid videoAnalyticsServerId)
    {
        if (!_isProxyConnected.ContainsKey(channelId))
        {
            // Unknown channels are assumed connected and recorded with the given server id.
            var cameraConnectedState = new CameraConnectedState(videoAnalyticsServerId, true);
            _isProxyConnected[channelId] = cameraConnectedState;
            return cameraConnectedState.IsConnected;
        }
        
        return _isProxyConnected[channelId].IsConnected;
    }

    public bool AllChannelsConnected(Guid systemId)
    {
        // All returns true when no channel belongs to the server.
        return _isProxyConnected.Values
            .Where(x => x.ServerId == systemId)
            .All(x => x.IsConnected);
    }

    public bool AnyChannelConnected(Guid systemId)
    {
        // Any returns false when no channel belongs to the server.
        return _isProxyConnected.Values
            .Where(x => x.ServerId == systemId)
            .Any(x => x.IsConnected);
    }
}

/// <summary>
/// Pairs a fixed server id with a mutable connected flag, shared by reference from the tracker's
/// dictionary.
/// </summary>
public class CameraConnectedState
{
    private readonly Guid _videoAnalyticsServerId;
    private bool _isConnected;

    public CameraConnectedState(Guid videoAnalyticsServerId, bool isConnected)
    {
        this._videoAnalyticsServerId = videoAnalyticsServerId;
        this._isConnected = isConnected;
    }

    public Guid ServerId => _videoAnalyticsServerId;

    public bool IsConnected
    {
        get => _isConnected;
        set => _isConnected = value;
    }
}

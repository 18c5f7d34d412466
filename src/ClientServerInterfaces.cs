/*
 * Declares the client-server contracts: server lookup, per-session identity and event sending,
 * connections that report disconnects, channel creation and settings, real-time channel commands,
 * videowall configuration with change notification, and internal routing and scheduling hooks.
 */
using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.ClientServer.Videowall;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;


public interface IServerInfoProvider
{
    ServerInfoEx FindServerInfoEx(string serverUrl);

    ServerInfo GetServerInfo();
}

/// <summary>
/// Bundles the owning ClientContext with the user's name, id and AuthInfo, so a handler gets both
/// identity and an event outlet from one object.
/// </summary>
public interface ISessionContext
{
    ClientContext Owner { get; }

    void SendEvent(CoreEvent ev);

    string UserName { get; }

    Guid UserId { get; }

    AuthInfo Auth { get; }
}

public interface IConnection : IDisposable
{
    event Action Disconnected;

    Guid ConnectionId { get; }

    /// <summary>
    /// Accept returns a bool, so a connection can refuse a context; Disconnected is a parameterless
    /// Action, so subscribers learn only that it happened.
    /// </summary>
    bool Accept(IConnectionContext context);
}

public interface IChannelFactory : IService
{
    IChannel CreateChannel(IFrameProviderLocator locator);

    IChannel GetDefaultChannel();
}

public interface IChannelSettings
{
    void Configure(ChannelSettingsData settings);

    bool IsChannelEnabled(Guid channelId, int streamIndex);
}

public interface IRealTimeChannelService : IService, IHasLogger
{
    void ExecuteChannelCommand(ChannelCommand channelCommand);

    RealTimeCameraChannel GetRealTimeCameraChannel(Guid channelId);
}

public delegate void CoreEventHandler(IChannelStateHolder coreEventModel);

/// <summary>
/// Offers get, set and default configs, plus a ConfigChanged event that delivers a VideowallConfig
/// to subscribers.
/// </summary>
public interface IVideowallConfigProvider : IDisposable
{
    event Action<VideowallConfig> ConfigChanged;

    VideowallConfig GetVideowallConfig();

    VideowallConfig GetDefaultVideowallConfig();

    void SetVideowallConfig(VideowallConfig config);
}

internal interface IRouteFactory
{
    IRouteTarget CreateRoute(string source, string target);

    bool HasSameKey(string first, string second);

    bool IsValidRoute(string route);
}

internal interface ISchedulable
{
    /// <summary>
    /// Asked for one UTC instant and SelectedStatus at a time, while SchedulePriority gives each
    /// item an int rank.
    /// </summary>
    bool IsSheduled(DateTime utcTime, SelectedStatus status);

    int SchedulePriority { get; }
}

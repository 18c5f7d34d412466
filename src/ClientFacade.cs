/*
 * Holds one process-wide client session, set through SetClient, and forwards configuration,
 * authentication, channel and archive queries to it. Authenticate, IsClientConfigChanged,
 * IsArchiveEnabled, Config and both camera channel lookups answer false or null while no session
 * is set. ChannelIds, ClientChannelOrder and GetArchiveEventsReader reach the session directly, so
 * SetClient must run before they are used.
 */
using System;
using Gardalor;
using Gardalor.Archiving;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;

public static class ClientFacade {
    static Gardalor.IClientSession _client;

    public static Gardalor.IClientSession Client => _client;

    /// <summary>
    /// Replaces the session outright; passing null sends the null-guarded members back to their
    /// false or null answers.
    /// </summary>
    public static void SetClient(Gardalor.IClientSession client) {
        _client = client;
    }

    public static bool HasClient => _client != null;

    public static bool Authenticate() {
        return _client != null && _client.Authenticate();
    }

    public static bool IsClientConfigChanged(CommonConfig newConfig) {
        return _client != null && _client.IsClientConfigChange(newConfig);
    }

    public static CommonConfig Config => _client?.Config;

    #region

    public static RealTimeCameraChannel GetClientRealTimeCameraChannel(Guid channelId) {
        return _client?.GetClientRealTimeCameraChannel(channelId);
    }

    public static RealTimeCameraChannel GetClientRealTimeCameraChannel(Guid channelId, User user) {
        if (_client == null) {
            return null;
        }

        // A null user falls back to the lookup by channel id alone.
        return user == null
            ? _client.GetClientRealTimeCameraChannel(channelId)
            : _client.GetClientRealTimeCameraChannel(channelId, user);
    }

    #endregion

    public static int[] ChannelIds => _client.ActiveChannelIds;

    public static int[] ClientChannelOrder => _client.PendingChannelIds;

    public static bool IsArchiveEnabled => _client != null && _client.IsArchiveEnabled;

    public static IArchiveEventsReader GetArchiveEventsReader() {
        return _client.GetArchiveEventsReader();
    }
}

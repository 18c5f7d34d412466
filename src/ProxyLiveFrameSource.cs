/*
 * Receives live proxied frames for one channel. It tries the selector's active server URLs first
 * and the channel's fallback server when those are empty. Failures to connect or to read a frame
 * count toward switching between the normal and reserve servers, and only sound frames are passed
 * on.
 */
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;
using System;

public class ProxyLiveFrameSource : ProxyFrameSourceBase
{
    public ProxyLiveFrameSource(ConnectionParameters conParams, SubStreamParameters subParams)
        : base(conParams, subParams)
    {
    }

    protected override bool TryConnect()
    {
        // Looks up the stream GUID for this sub-stream type; the request carries both the type and
        // the GUID.
        var channelStreamType = StreamGuids[subParams.StreamType];

        var serverUrls = serverUrlSelector.GetActiveServerUrls();
        var authInfo = Auth ?? UserCredentialsController.CurrentUser.GetAuthInfo();

        if (serverUrls.IsUrlsNullOrEmpty())
        {
            serverUrls = GetFallbackServerUrls();
        }
        var request = new ProxyRequest(serverUrls, ChannelGuid, authInfo, false, subParams.StreamType, channelStreamType)
        {
            TimeoutMs = timeoutMs
        };
        try
        {
            session = new ServerConnection(request);
        }
        catch (Exception)
        {
            // A failed connect counts toward a reservation switch before the exception is rethrown
            // to the caller.
            serverUrlSelector.ToggleReservation();
            throw;
        }

        return true;
    }

    protected override RawFrameWrapper GetFrame()
    {
        // A null read, or an object that is not a RawFrameWrapper, counts toward switching servers
        // and ends the receive loop.
        var frame = session.ReceiveObject() as RawFrameWrapper;
        if (frame == null)
        {
            serverUrlSelector.ToggleReservation();
            _needRestartConnection = true;
        }
        return frame;
    }

    protected override bool CanReceiveFrame(RawFrameWrapper frame)
    {
        return frame.IsSoundFrame();
    }
}

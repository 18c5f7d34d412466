/*
 * Opens a proxy stream session to a server and returns its frames one at a time, dropping
 * dependent frames whose predecessor was not seen. TryConnect builds the request and creates the
 * session that GetFrame reads from. A failed connection or an unreadable frame marks the current
 * internal server URL as bad.
 */
using System;

using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;

public class RealTimeFrameProvider2 : ProxyFrameSourceBase
{
    /// <summary>
    /// Id of the last video frame handed out; a dependent frame is passed on only if it names this
    /// id as its previous frame.
    /// </summary>
    private FrameId _prevVideoFrameId;

    public RealTimeFrameProvider2(ConnectionParameters conParams, SubStreamParameters subParams)
        : base(conParams, subParams)
    {
    }

    protected override bool TryConnect()
    {
        Guid requestId = StreamGuids[subParams.StreamType];

        // An explicit Auth wins; otherwise the current user's credentials are used.
        AuthInfo authInfo = Auth ?? AccountManager.CurrentUser.GetAuthInfo();

        ServerUrls serverUrls = serverUrlSelector.GetInternalServerUrls();
        if (serverUrls.IsUrlsNullOrEmpty())
        {
            serverUrls = this.GetFallbackServerUrls();
        }

        var serverRequest = new ProxyRequest(serverUrls, ChannelGuid, authInfo, true, subParams.StreamType, requestId)
        {
            TimeoutMs = timeoutMs
        };

        try
        {
            session = new ServerConnection(serverRequest);
        }
        catch (System.Exception)
        {
            // A connection failure marks the URL bad and rethrows, so TryConnect either returns
            // true or throws.
            serverUrlSelector.MarkInternalServerUrlAsBad();
            throw;
        }
        
        return true;
    }

    protected override RawFrameWrapper GetFrame()
    {
        var rawFrameWrapper = session.GetPayload() as RawFrameWrapper;
        if (rawFrameWrapper == null)
        {
            // Если что-то пошло не так - весь фрейм отдаем нулевым
            serverUrlSelector.MarkInternalServerUrlAsBad();
            IsFrameConstantlyError = true;
            return null;
        }

        if (rawFrameWrapper.IsDependentFrame())
        {
            // Example: the last video frame id is 7. A dependent frame with PrevFrameId 7 passes,
            // while one with 6 or none is dropped. Because _prevVideoFrameId is not updated on a
            // drop, later dependent frames are also dropped until an independent video frame
            // arrives.
            if (!rawFrameWrapper.PrevFrameId.HasValue || rawFrameWrapper.PrevFrameId.Value != _prevVideoFrameId)
            {
                // AGA-1736: prev frame was dropped, do not provide this one
                return null;
            }
        }

        if (rawFrameWrapper.IsVideoFrame())
        {
            _prevVideoFrameId = rawFrameWrapper.Id;
        }

        return rawFrameWrapper;
    }
}

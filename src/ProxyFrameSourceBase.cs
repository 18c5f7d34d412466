/*
 * Holds the receive logic shared by server-proxied frame sources. A subclass supplies TryConnect
 * and GetFrame. ReceiveFrames reads wrapped frames until cancellation or until GetFrame sets
 * _needRestartConnection, and raises each video or sound frame that passes CanReceiveFrame. The
 * constructor sets the retry delay, a request timeout and a ReservingServerSelector from the
 * connection parameters. GetFallbackServerUrls finds another server for the channel through the
 * config reader given by Initialize.
 */
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.Frames.Sound;
using Gardalor.Frames.Video;
using Gardalor.RealTimeFrameProviding;
using System;

public abstract class ProxyFrameSourceBase : SubStreamChannelBase
{
    protected ServerConnection session;
    /// <summary>
    /// Set by a subclass's GetFrame to end the ReceiveFrames loop.
    /// </summary>
    protected volatile bool _needRestartConnection;
    protected int timeoutMs;
    protected ReservingServerSelector serverUrlSelector;
    private IMultiServerConfigReader _multiServerConfigReader;

    protected abstract RawFrameWrapper GetFrame();

    protected ProxyFrameSourceBase(ConnectionParameters conParams, SubStreamParameters subParams) : base(conParams, subParams)
    {
        MaxRetryDelayMs = 4000;
        // Fast reserving is enabled only for ProxyConnectionParameters with UseFastReserving set;
        // other parameter types pass false.
        var conParam = conParams as ProxyConnectionParameters;
        var useFastReserving = conParam != null && conParam.UseFastReserving;
        timeoutMs = ServerConnection2.GetFastReserving(useFastReserving);
        serverUrlSelector = new ReservingServerSelector(conParams);
    }

    internal void Initialize(IMultiServerConfigReader multiServerConfigReader)
    {
        _multiServerConfigReader = multiServerConfigReader;
    }

    protected override void CloseConnection()
    {
        session?.Dispose();
    }

    protected virtual bool CanReceiveFrame(RawFrameWrapper frame)
    {
        return true;
    }

    protected override void ReceiveFrames(System.Threading.CancellationToken cancellationToken)
    {
        _needRestartConnection = false;
        // The first frame is read before the loop. Each pass handles the current frame and then
        // reads the next, so a null frame is skipped while the loop condition checks the restart
        // flag.
        var frame = GetFrame();
        while (!cancellationToken.IsCancellationRequested && !_needRestartConnection)
        {
            if (frame != null && CanReceiveFrame(frame))
            {
                var videoFrame = frame.Frame as RawVideoFrame;
                if (videoFrame != null)
                    RaiseVideoFrame(videoFrame);
                else
                {
                    var soundFrame = frame.Frame as RawSoundFrame;
                    if (soundFrame != null)
                        RaiseSoundFrame(soundFrame);
                }
            }
            frame = GetFrame();
        }
    }
    protected override string GetConnectionInfo()
    {
        return string.Empty;
    }

    protected ServerUrls GetFallbackServerUrls()
    {
        try
        {
            // Returns null when no server is configured for the channel or when the lookup throws,
            // for example before Initialize has supplied the reader.
            var secServer = _multiServerConfigReader.FindServerByChannel(ChannelGuid);
            if (secServer == null)
            {
                return null;
            }
            var networkProtocol = UserCredentialsController.GetNetworkProtocol();
            return secServer.GetServerUrls(networkProtocol);
        }
        catch (Exception e)
        {
            LogHost.LogDebugException(e, "Error setting an address to proxy on the server side");
        }
        return null;
    }
}

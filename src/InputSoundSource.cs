/*
 * Sends sound from the client to the server for a channel instead of receiving it.
 * ProcessSoundFrame queues each outgoing frame, and ReceiveFrames drains the queue, sending every
 * frame over its own short-lived connection.
 */
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Frames.Sound;
using Gardalor.RealTimeFrameProviding;
using System.Threading;

public class InputSoundSource : SubStreamChannelBase
{
    private ServerConnection _client;
    private ProxyContiniousInputSoundRequest _clientRequest;
    private bool _needRestartConnection;
    private readonly DataQueue<RawSoundFrame> _frameQueue = new DataQueue<RawSoundFrame>(8, false, false);

    public InputSoundSource(ConnectionParameters conParams, SubStreamParameters subParams)
        : base(conParams, subParams)
    {
    }

    protected override bool TryConnect()
    {
        _needRestartConnection = false;

        // Falls back to the current user's credentials when no Auth was supplied.
        var authInfo = Auth ?? UserCredentialsController.CurrentUser.GetAuthInfo();

        var serverUrls = new ServerUrls(string.Empty);

        // Only builds the reusable request; no connection is opened until a frame is sent.
        _clientRequest = new ProxyContiniousInputSoundRequest(serverUrls, ChannelGuid, authInfo);
        return true;
    }

    protected override void ProcessSoundFrame(RawSoundFrame soundFrame)
    {
        _frameQueue.Enqueue(soundFrame);
    }

    protected override void CloseConnection()
    {
        _client?.Dispose();
    }

    protected override void ReceiveFrames(CancellationToken cancellationToken)
    {
        while (!cancellationToken.IsCancellationRequested && !_needRestartConnection)
        {
            // A null result from the timed dequeue just repeats the loop, so cancellation is
            // checked again between frames.
            var soundFrame = _frameQueue.Dequeue(100);
            if (cancellationToken.IsCancellationRequested)
            {
                break;
            }
            if (soundFrame != null)
            {
                // The single request object is reused, so each frame replaces the previous one
                // before a new connection carries it.
                _clientRequest.Frame = soundFrame;
                using (_client = new ServerConnection(_clientRequest))
                {
                    //do notting, cause there is no reply
                }
            }
        }
    }

    protected override string GetConnectionInfo()
    {
        return string.Empty;
    }
}

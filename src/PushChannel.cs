/*
 * Receives raw video and sound frames for one sub-stream over a socket supplied by the push
 * subsystem. SetSubsystem has to run before TryConnect, which gets the socket and wraps it in a
 * frame reader; PushStreamProvider.OnStreamCreated makes that call. ReceiveFrames then reads
 * frames until cancellation and raises each one as video or sound.
 */
using System;
using System.Net.Sockets;
using System.Threading;

using Gardalor.Frames.Sound;
using Gardalor.Frames.Video;
using Gardalor.RealTimeFrameProviding;
using static Gardalor.RealTimeFrameProviding.RawFramesExtensions;

public class PushChannel : SubStreamChannelBase
{
    private IPushSubsystem _pushSubsystem;

    private Socket _socket;
    private FramePayloadReader _reader;
    public PushChannel(ConnectionParameters conParams, SubStreamParameters subParams)
        : base(conParams, subParams)
    {
    }

    internal void SetSubsystem(IPushSubsystem pushSubsystem)
    {
        this._pushSubsystem = pushSubsystem;
    }

    protected override bool TryConnect()
    {
        // Asks the subsystem for a socket, passing the connection id as a string and 0.
        _socket = _pushSubsystem.CreateSocket(ConParams.Id.ToString(), 0);
        var networkStream = new NetworkStream(_socket);
        _reader = new FramePayloadReader(networkStream, new RawFrameSplitter(), new IdentityPayloadCodec());
        return true;
    }

    protected override void CloseConnection()
    {
        if (_pushSubsystem != null)
            _pushSubsystem.ReleaseSocket(_socket);
    }

    protected override void ReceiveFrames(CancellationToken cancellationToken)
    {
        while (cancellationToken.IsCancellationRequested == false)
        {
            // The cast throws if a payload is not a RawFrameWrapper.
            var frameWrapper = (RawFrameWrapper)_reader.ReadPayload();

            // The read blocks, so cancellation is checked again afterwards to avoid raising a
            // frame that arrived after the stop request.
            if (cancellationToken.IsCancellationRequested)
            {
                break;
            }

            // Both stamps are set to the same local UTC receive time.
            frameWrapper.TimeStamp = DateTime.UtcNow;
            frameWrapper.ReceivedTime = frameWrapper.TimeStamp;

            if (frameWrapper.IsVideoFrame())
            {
                RaiseVideoFrame(frameWrapper.Frame as RawVideoFrame);
            }

            if (frameWrapper.IsSoundFrame())
            {
                RaiseSoundFrame(frameWrapper.Frame as RawSoundFrame);
            }
        }
    }

    protected override string GetConnectionInfo()
    {
        return "push channel";
    }
}

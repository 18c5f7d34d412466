/*
 * Builds push-based stream channels. Both constructors register PushChannel for all eight listed
 * stream types, so each of those sub-streams is created as a PushChannel, and the longer
 * constructor also stores the given AuthInfo in Auth. As each stream is created, OnStreamCreated
 * hands PushChannel instances the shared push subsystem, which they need before connecting.
 */
using System;
using System.Diagnostics.CodeAnalysis;

using Gardalor;
using Gardalor.Config.ConfigProviding;
using Gardalor.RealTimeFrameProviding;

public class PushStreamProvider : StreamProviderBase
{
    private readonly IPushSubsystem _pushSubsystem;

    public PushStreamProvider(IServerForChannelResolver serverForChannelResolver,
        IPushSubsystem pushSubsystem,
        ConnectionParameters conParams, SubStreamParameters[] subParams, AuthInfo authInfo) :
        base(serverForChannelResolver, conParams, subParams)
    {
        // This check runs after the base constructor, so a null pushSubsystem throws
        // ArgumentNullException only once the base has already run.
        if (pushSubsystem == null)
        {
            throw new ArgumentNullException("pushSubsystem");
        }

        _pushSubsystem = pushSubsystem;

        // StreamClasses gets the PushChannel type for each stream type, covering the main,
        // alternative and JPEG snapshot variants.
        StreamClasses[Gardalor.IpDevices.ChannelStreamTypes.Main] = typeof(PushChannel);
        StreamClasses[Gardalor.IpDevices.ChannelStreamTypes.MainLite] = typeof(PushChannel);
        StreamClasses[Gardalor.IpDevices.ChannelStreamTypes.Alt] = typeof(PushChannel);
        StreamClasses[Gardalor.IpDevices.ChannelStreamTypes.AltLite] = typeof(PushChannel);
        StreamClasses[Gardalor.IpDevices.ChannelStreamTypes.JpegSnapshot] = typeof(PushChannel);
        StreamClasses[Gardalor.IpDevices.ChannelStreamTypes.JpegLargeSnapshot] = typeof(PushChannel);
        StreamClasses[Gardalor.IpDevices.ChannelStreamTypes.JpegMiddleSnapshot] = typeof(PushChannel);
        StreamClasses[Gardalor.IpDevices.ChannelStreamTypes.JpegSmallSnapshot] = typeof(PushChannel);

        Auth = authInfo;
    }

    /// <summary>
    /// MessageId 2 refers to the third parameter, conParams, which this constructor passes to the
    /// base without checking it itself.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "2", Justification = "Fix with Guid params")]
    public PushStreamProvider(IServerForChannelResolver serverForChannelResolver,
        IPushSubsystem pushSubsystem, ConnectionParameters conParams, SubStreamParameters[] subParams) :
        base(serverForChannelResolver, conParams, subParams)
    {
        if (pushSubsystem == null)
        {
            throw new ArgumentNullException("pushSubsystem");
        }

        _pushSubsystem = pushSubsystem;

        // These are the same registrations as in the longer constructor, but Auth is left unset
        // here.
        StreamClasses[Gardalor.IpDevices.ChannelStreamTypes.Main] = typeof(PushChannel);
        StreamClasses[Gardalor.IpDevices.ChannelStreamTypes.MainLite] = typeof(PushChannel);
        StreamClasses[Gardalor.IpDevices.ChannelStreamTypes.Alt] = typeof(PushChannel);
        StreamClasses[Gardalor.IpDevices.ChannelStreamTypes.AltLite] = typeof(PushChannel);
        StreamClasses[Gardalor.IpDevices.ChannelStreamTypes.JpegSnapshot] = typeof(PushChannel);
        StreamClasses[Gardalor.IpDevices.ChannelStreamTypes.JpegLargeSnapshot] = typeof(PushChannel);
        StreamClasses[Gardalor.IpDevices.ChannelStreamTypes.JpegMiddleSnapshot] = typeof(PushChannel);
        StreamClasses[Gardalor.IpDevices.ChannelStreamTypes.JpegSmallSnapshot] = typeof(PushChannel);
    }

    protected override void OnStreamCreated(SubStreamChannelBase stream)
    {
        // Base handling runs first. Only PushChannel instances then get the subsystem, and other
        // channel types pass through unchanged. Without this step PushChannel.TryConnect would
        // have no subsystem to ask for a socket.
        base.OnStreamCreated(stream);
        var pushChannel = stream as PushChannel;
        if (pushChannel != null)
            pushChannel.SetSubsystem(_pushSubsystem);
    }
}

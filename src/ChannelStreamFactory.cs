/*
 * Sets up the sub-stream classes for one channel by registering in StreamClasses which class
 * serves each ChannelStreamTypes value. Video streams, live or archive, use RealTimeFrameProvider2
 * and the audio streams use ProxyLiveFrameSource. Input audio uses InputSoundSource, and both
 * archive telemetry streams use ArchiveFrameSource. After each stream is created, proxy-based
 * sources receive the multi-server config reader they use to find a fallback server.
 */
using System;
using Gardalor;
using Gardalor.Config;
using Gardalor.Config.ConfigProviding;
using Gardalor.IpDevices;
using Gardalor.RealTimeFrameProviding;

public class ChannelStreamFactory : StreamProviderBase
{
    private readonly IMultiServerConfigReader _multiServerConfigReader;

    public ChannelStreamFactory(IServerForChannelResolver serverForChannelResolver, IMultiServerConfigReader multiServerConfigReader,
        ConnectionParameters conParams, SubStreamParameters[] subParams, AuthInfo authInfo)
        : this(serverForChannelResolver, multiServerConfigReader, conParams, subParams)
    {
        Auth = authInfo;
    }

    public ChannelStreamFactory(IServerForChannelResolver serverForChannelResolver, IMultiServerConfigReader multiServerConfigReader,
        ConnectionParameters conParams, SubStreamParameters[] subParams)
        : base(serverForChannelResolver, conParams, subParams)
    {
        // The reader is checked here because every proxy source created later receives it through
        // Initialize.
        if (multiServerConfigReader == null)
        {
            throw new ArgumentNullException(nameof(multiServerConfigReader));
        }
        _multiServerConfigReader = multiServerConfigReader;

        StreamClasses[ChannelStreamTypes.VideoSub] = typeof(RealTimeFrameProvider2);
        StreamClasses[ChannelStreamTypes.AudioSub] = typeof(ProxyLiveFrameSource);

        StreamClasses[ChannelStreamTypes.Video2Sub] = typeof(RealTimeFrameProvider2);
        StreamClasses[ChannelStreamTypes.Audio2Sub] = typeof(ProxyLiveFrameSource);

        StreamClasses[ChannelStreamTypes.ArchiveVideoSub] = typeof(RealTimeFrameProvider2);
        StreamClasses[ChannelStreamTypes.ArchiveAudioSub] = typeof(ProxyLiveFrameSource);

        StreamClasses[ChannelStreamTypes.ArchiveVideo2Sub] = typeof(RealTimeFrameProvider2);
        StreamClasses[ChannelStreamTypes.ArchiveAudio2Sub] = typeof(ProxyLiveFrameSource);

        StreamClasses[ChannelStreamTypes.InputAudioSub] = typeof(InputSoundSource);
        StreamClasses[ChannelStreamTypes.ArchiveTelemetryAdvSub] = typeof(ArchiveFrameSource);
        StreamClasses[ChannelStreamTypes.ArchiveTelemetryRegSub] = typeof(ArchiveFrameSource);
    }

    /// <summary>
    /// Without Initialize, a ProxyFrameSourceBase has no config reader. Its GetFallbackServerUrls
    /// would then fail inside its try, log the error and return null.
    /// </summary>
    protected override void OnStreamCreated(SubStreamChannelBase stream)
    {
        base.OnStreamCreated(stream);
        var proxySource = stream as ProxyFrameSourceBase;
        if (proxySource != null)
        {
            proxySource.Initialize(_multiServerConfigReader);
        }
    }
}

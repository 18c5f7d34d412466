/*
 * Single service entry point from which client code obtains its collaborators: session info and
 * settings, time, decoding and dispatching, logging, user lookup, networking, drives, permissions,
 * channels, archive and server status, buffers, streaming, consumer counts, and build and version
 * info. Each getter returns one object.
 */
using Gardalor;
using Gardalor.ActiveDirectory;
using Gardalor.Logger;

#pragma warning disable 612

public interface IClientServiceFacade : IService
{
    IArchiveItemInfo GetSessionInfo();

    IConfigSource GetSettingsSnapshot();

    ITimelineSink GetTimeService();

    IFrameSourceFactory GetDecoderFactory();
    IDispatcherInvoker GetDispatcherInvoker();
    IStringSink GetLogSink();
    /// <summary>
    /// This is the only member that takes an argument; it maps an ActiveDirectoryUser to an
    /// IActiveDirectoryUser.
    /// </summary>
    IActiveDirectoryUser FindUserProfile(ActiveDirectoryUser activeDirectoryUser);

    INetworkAdapterManager GetNetworkAdapterManager();

    ServerTimeInfo GetServerTimeInfo();

    IDriveMonitor GetDriveMonitor();

    IPermissionChecker GetPermissionChecker();
    ChannelListProvider GetChannelListProvider();
    VideoSourceConfig GetVideoSourceConfig();

    ArchiveDepthInfo GetArchiveDepthInfo();

    ServerStatusInfo GetServerStatus();

    IBufferManagerProvider GetBufferManagerProvider();

    IStreamGate GetStreamGate();

    IConsumerSink GetConsumerSink();

    IBuildInfo GetBuildInfo();

    IVersionInfo GetVersionInfo();

    ArchiveSettingsInfo GetArchiveSettings();
}

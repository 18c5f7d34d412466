/*
 * Picks and builds the archive frame source for a channel from two flags. A DVR channel gets a
 * DvrArchiveProvider built from the channel's config, the desktop-port flag selects a local
 * provider, and otherwise a server provider is built. Create returns a player, while
 * CreateProviderForExpert returns a navigator that also takes a desired frame count. Both methods
 * test the flags in the same order, so isDvr wins over desktopDvrDoNotUseDesktopPort. The injected
 * readers and receiver factory are shared by every object built, and the optional user and forced
 * server URLs are passed on as given, even when null.
 */
using System;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;

public class ArchiveFramesProviderFactory : IFrameProviderFactory
{
    private readonly IFramesReceiverFactory receiverFabric;

    private readonly IChannelsConfigReader _channelsConfigReader;

    private readonly IMultiServerConfigReader _multiServerConfigReader;

    private readonly User _user;

    private readonly ServerUrls _forcedServerUrls;

    /// <summary>
    /// The receiver factory and both readers are required and checked here, so the Create methods
    /// use them without null tests; user and forcedServerUrls may stay null.
    /// </summary>
    public ArchiveFramesProviderFactory(
        IFramesReceiverFactory archiveFramesReceiverFabric,
        IChannelsConfigReader channelsConfigReader,
        IMultiServerConfigReader multiServerConfigReader,
        User user = null,
        ServerUrls forcedServerUrls = null)
    {
        if (archiveFramesReceiverFabric == null)
        {
            throw new ArgumentNullException("archiveFramesReceiverFabric");
        }

        if (channelsConfigReader == null)
        {
            throw new ArgumentNullException("channelsConfigReader");
        }

        if (multiServerConfigReader == null)
        {
            throw new ArgumentNullException("multiServerConfigReader");
        }

        _user = user;
        _forcedServerUrls = forcedServerUrls;
        receiverFabric = archiveFramesReceiverFabric;
        _channelsConfigReader = channelsConfigReader;
        _multiServerConfigReader = multiServerConfigReader;
    }

    public IArchivePlayer Create(bool isDvr, Guid channelId, bool desktopDvrDoNotUseDesktopPort)
    {
        if (isDvr)
        {
            // The DVR path ignores desktopDvrDoNotUseDesktopPort, _user and the receiver factory,
            // and always searches forward from the channel definition in the channel config.
            ChannelFullConfig channelConfig = _channelsConfigReader.FindChannelConfig(channelId);
            return
                new DvrArchiveProvider(
                    _channelsConfigReader.ServerForChannelResolver,
                    _multiServerConfigReader,
                    channelConfig.ChDef,
                    DvrSearchMode.SearchForward);
        }

        if (desktopDvrDoNotUseDesktopPort)
        {
            return new LocalFrameProvider(receiverFabric, channelId, _user);
        }

        // Only this path passes _forcedServerUrls; its last argument is fixed to false.
        return
            new ServerFrameProvider(
                receiverFabric,
                channelId,
                _user,
                _forcedServerUrls,
                false);
    }

    public IArchiveNavigator CreateProviderForExpert(
        bool isDvr, 
        Guid channelId, 
        int desiredNumberOfFrames, 
        bool desktopDvrDoNotUseDesktopPort)
    {
        if (isDvr)
        {
            ChannelFullConfig channelConfig = _channelsConfigReader.FindChannelConfig(channelId);

            var dvrProvider =
                new DvrArchiveProvider(
                    _channelsConfigReader.ServerForChannelResolver,
                    _multiServerConfigReader,
                    channelConfig.ChDef,
                    DvrSearchMode.SearchForward);

            // The DVR provider is wrapped together with desiredNumberOfFrames, which the other two
            // branches hand straight to their providers.
            return new PlaybackFrameSource(dvrProvider, desiredNumberOfFrames);
        }

        if (desktopDvrDoNotUseDesktopPort)
        {
            return
                new CachingArchiveProvider(
                    receiverFabric,
                    channelId,
                    desiredNumberOfFrames,
                    _user);
        }

        return
            new PlaceArchiveFrameReceiver(
                receiverFabric,
                channelId,
                desiredNumberOfFrames,
                _user);
    }
}

/*
 * Sends a command for an analyst plugin on one channel either to a remote analytics processor or
 * to the channel's local analyser, and returns that call's result. The remote path is taken only
 * when three things hold together: the command's type carries NeedVideoAnalyticsServerAttribute,
 * the video server reports no license, and the channel bindings enable a remote analytics server.
 * On that path the command is serialized to bytes and run synchronously. Otherwise the command
 * object goes unchanged to the local analyser. Either path can yield null.
 */
using System;
using System.Linq;
using Gardalor;
using Gardalor.Analysis;
using Gardalor.Commands.CommandAttributes;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Util.TaskUtility;

public class AnalystCommandRouter : IService, IAnalystPluginCommandSender
{
    private readonly IItemStateQuery _analysersProvider;
    private readonly IResourceProvider _remoteAnalyticsService;
    private readonly IChannelsConfigReader _channelsConfigReader;
    private readonly IServerInfoProvider2 _videoServerProvider;
    /// <summary>
    /// Made once per instance from a new Guid's hash and passed as the client id on every local
    /// send.
    /// </summary>
    private readonly int _clientId = Guid.NewGuid().GetHashCode();

    public AnalystCommandRouter(
        IItemStateQuery channelAnalysersProvider,
        IResourceProvider remoteAnalyticsService,
        IChannelsConfigReader channelsConfigReader,
        IServerInfoProvider2 videoServerProvider)
    {
        _analysersProvider = channelAnalysersProvider;
        _remoteAnalyticsService = remoteAnalyticsService;
        _channelsConfigReader = channelsConfigReader;
        _videoServerProvider = videoServerProvider;
    }

    public object SendCommand(Guid channelId, Guid analystPluginId, object command)
    {
        bool isUseRemoteVideoAnalyticsServer =
            _channelsConfigReader.FindChannelConfig(channelId).Bindings.IsUseRemoteVideoAnalyticsServer();

        object commandResult;

        // With inherit set to false, only an attribute declared on the command's own type counts,
        // not one on a base class.
        if (command.GetType().GetCustomAttributes(typeof(NeedVideoAnalyticsServerAttribute), false).FirstOrDefault() is NeedVideoAnalyticsServerAttribute && !_videoServerProvider.IsLicensed && isUseRemoteVideoAnalyticsServer)
        {
            // If no remote processor exists for the channel, null is returned with no fallback to
            // the local analyser.
            if (!_remoteAnalyticsService.TryGetResource(channelId, out IAnalystCommandProcessor analystProcessor))
            {
                return null;
            }

            var commandBytes = BinarySerializer.SerializePluginCommandObject(command);

            var pluginCommand = new PluginCommand(analystPluginId, new System.Collections.Generic.List<Guid> { channelId }, commandBytes);

            // Blocks until the asynchronous call completes, so callers get a result the same way
            // on both paths.
            commandResult = TaskLauncher.RunTaskSynchronously(async () => await analystProcessor.ProcessAnalystCommandAsync(pluginCommand));
        }
        else
        {
            // The null-conditional call gives null when no analyser is found for the channel.
            commandResult = _analysersProvider
                .LookupItem(channelId, true, false, false)
                ?.SendCommandToPluginSync(_clientId, analystPluginId, command);
        }

        return commandResult;
    }
}

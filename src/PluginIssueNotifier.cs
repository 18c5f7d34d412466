/*
 * Relays plugin notifications received on real-time channels as PluginError issues. The
 * constructor subscribes the inherited channel listener to PluginNotificationEvent and attaches
 * OnEventReceived, which Dispose detaches. Each notification becomes an issue keyed by its plugin
 * id, so a resolved notification clears the issue raised earlier for the same plugin.
 */
using System;
using System.ServiceModel;
using Gardalor.ClientServer;
using Gardalor.ClientServer.ClientLib;
using Gardalor.ClientServer.ServerServices;
using Gardalor.Config;
using Gardalor.Events;
using Gardalor.GenericSettings;
using Gardalor.ObjectModel;
using Gardalor.RealTimeFrameProviding;
using Gardalor.SelfDiagnostics.Issues;

internal class PluginIssueNotifier : RealTimeChannelMonitorBase
{
	private static readonly Guid FaceRecognitionPluginId = Guid.Parse("F5F3730A-715B-402D-A660-EAAE2832A613");

	public PluginIssueNotifier(IChannelsConfigReader channelsConfigReader, IRtChannelsProvider rtChannelsProvider, IRealTimeCameraChannelListener realTimeCameraChannelListener) 
			: base(channelsConfigReader, rtChannelsProvider, realTimeCameraChannelListener)
	{
		channelListener.SubscribeTo<PluginNotificationEvent>();

		channelListener.EventReceived += OnEventReceived;
	}

	public override void Dispose()
	{
		channelListener.EventReceived -= OnEventReceived;

		base.Dispose();
	}

    private void OnEventReceived(object sender, ChannelEventArgs e)
    {
		// Other event types that reach the listener are ignored.
		var notification = e.RawEvent as PluginNotificationEvent;

		if (notification == null)
		{
			return;
		}

		if (notification.IsResolved)
		{
			var issue = CreateIssue(IssueStatus.Resolved, notification);

			// Uses ClearIssue rather than ResolveIssue, so IssueCleared fires even when no issue
			// for this plugin was raised.
			ClearIssue(issue);
		}
		else
		{
			var issue = CreateIssue(IssueStatus.Actual, notification);

			RaiseIssue(issue);
		}
	}

	private static InternalIssue CreateIssue(IssueStatus status, PluginNotificationEvent notification)
	{
		const IssueCode issueCode = IssueCode.PluginError;

		var pluginName = GetPluginName(notification.PluginId);

        return new InternalIssue(issueCode)
		{
			Data = notification.Message,
			Initiator = pluginName,
			Guid = notification.PluginId,
			Status = status
		};
	}
    /// <summary>
    /// Only the face recognition plugin id gets a localized name; any other plugin gets an empty
    /// initiator.
    /// </summary>
    private static string GetPluginName(Guid pluginId)
    {
        if (pluginId == FaceRecognitionPluginId)
        {
            return Localization.Strings.Plugins.FaceRecognitionComplete.PluginName;
        }

        return "";
    }
}

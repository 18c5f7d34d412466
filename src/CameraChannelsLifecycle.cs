using System.Collections.Generic;
using System.Linq;
using Gardalor;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Tour;

/// <summary>
/// Creates this server's real-time channels at start, as many of the loaded config's channels as
/// the licence allows: each gets its device's camera service from the device type that a plug-in
/// registered (PluginHost.ConstructCameraService), its PTZ and outputs through a CameraDeviceBridge
/// that takes the channel's commands, and joins the channels ServerHost serves. Stopping lets them
/// go.
/// </summary>
internal class CameraChannelsLifecycle : IService, IServerLifecycle
{
	private readonly IMcLogger _logger = LogHost.ApplicationLogger;
	private readonly ICommonConfigReader _configReader;
	private readonly List<RealTimeCameraChannel> _channels = new List<RealTimeCameraChannel>();

	public CameraChannelsLifecycle(ICommonConfigReader configReader)
	{
		_configReader = configReader;
	}

	/// <summary>
	/// The licence's channel count counts only while the host is licensed (ServerGateway's
	/// IsServerRunning is the host's IsLicensed): the licence parameters that a config carries
	/// grant nothing without a key.
	/// </summary>
	public void StartServices()
	{
		var config = _configReader.GetCommonConfig();
		var chDefs = config == null
			? new List<SecChannel>()
			: config.GetServerChannels(ServerFacade.ServerId).Where(chDef => !chDef.IsDisabled).ToList();
		var allowed = ServerGateway.IsServerRunning ? ServerFacade.LicenseParameters[CountedLicElements.Channels] : 0;
		foreach (var chDef in chDefs)
		{
			if (_channels.Count >= allowed)
			{
				_logger.LogInfo(string.Format("Channel '{0}' ({1}) is not started: the licence allows {2} channel(s).",
					chDef.Name, chDef.Id, allowed));
				continue;
			}
			CreateChannel(chDef);
		}
		_logger.LogInfo(string.Format("Channels: {0} of {1} started.", _channels.Count, chDefs.Count));
	}

	public void StopServices()
	{
		foreach (var channel in _channels)
		{
			channel.StopEventsProcessing();
			channel.CommandProcessor.IpDeviceCommandsService.Dispose();
			channel.CameraService.Release();
		}
		_channels.Clear();
	}

	/// <summary>
	/// Creates, adds and starts one channel; null when no registered device type serves it. No
	/// config holds a channel's tours, so its PTZ starts with none.
	/// </summary>
	internal RealTimeCameraChannel CreateChannel(SecChannel chDef)
	{
		var cameraService = ApplicationHost.Host.ConstructCameraService(chDef);
		if (cameraService == null)
		{
			_logger.LogError(string.Format("Channel '{0}' ({1}) is not started: no device type {2} serves it.",
				chDef.Name, chDef.Id, chDef.DevTypeId));
			return null;
		}
		var channel = new RealTimeCameraChannel(false)
		{
			ChannelId = chDef.Id,
			ChDef = chDef,
			CameraService = cameraService,
			EventReceiver = new ServerEventReceiver(chDef.Id)
		};
		var bridge = new CameraDeviceBridge { EventReceiver = channel.EventReceiver };
		bridge.SetPtzController(cameraService.GetPtzController(), new List<PtzTour>(), chDef.StreamsSettings);
		bridge.SetDigitalOutputsController(cameraService.GetDigitalOutputsController());
		channel.CommandProcessor.IpDeviceCommandsService = bridge;
		channel.CommandProcessor.Executor = new GenerateEventCommandServerCommandExecutor(
			new CameraCommandServerCommandExecutor(null, channel.CommandProcessor, channel), channel);
		ServerFacade.AddChannel(channel);
		channel.StartEventsProcessing();
		_channels.Add(channel);
		_logger.LogInfo(string.Format("Channel '{0}' ({1}) started.", chDef.Name, chDef.Id));
		return channel;
	}
}

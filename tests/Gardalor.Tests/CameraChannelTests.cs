using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using Gardalor.Action_;
using Gardalor.Config;
using Gardalor.ConfigProviding;
using Gardalor.Frames.Video;
using Gardalor.IpDevices;
using Gardalor.IpDevices.Commands;
using Gardalor.IpDevices.IO;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Scenario;
using Gardalor.Schedule;
using Gardalor.Tour;
using VirtualCamera;
using Xunit;

namespace Gardalor.Tests
{
	/// <summary>
	/// The channels of a config as the program's own CameraChannelsLifecycle creates them, in the program as Program
	/// builds it (ProgramFixture): the config is the test config of this server with one virtual camera added.
	/// </summary>
	[Collection("The program")]
	public class CameraChannelTests : IDisposable
	{
		private readonly SecChannel _camera;
		private readonly CameraChannelsLifecycle _lifecycle;

		public CameraChannelTests(ProgramFixture program)
		{
			var config = new SingleServerConfigReader().TryGetSingleServerConfig().Config;
			_camera = AddVirtualCamera(config);
			_lifecycle = new CameraChannelsLifecycle(new CommonConfigHolder(config));
		}

		/// <summary>
		/// Adds one virtual camera of this server to the config, as the configurator adds a channel.
		/// </summary>
		private static SecChannel AddVirtualCamera(CommonConfig config)
		{
			var camera = new SecChannel { Name = "Camera 1", DevTypeId = VirtualCameraDevType.TypeId, IsPTZ = true, IsIOProcessingOn = true };
			camera.StreamsSettings[StreamTypes.Main] = new CameraStreamSettings
			{
				IsEnabled = true,
				Parameters = new SubStreamParameters(StreamTypes.Main) { StreamFormat = VideoStreamFormats.MJPEG }
			};
			config.ChannelsConfig.AddChannel(null, camera);
			config.NotifyChannelsConfigChanged();
			config.BindChannelToServer(camera.Id, config.Servers.Single().Id);
			return camera;
		}

		/// <summary>
		/// For a try of the start: csharp -r:src/bin/Debug/net48/Gardalor.exe -r:tests/Gardalor.Tests/bin/Debug/net48/Gardalor.Tests.dll
		/// -e 'Gardalor.Tests.CameraChannelTests.Write(29, 29080, 29443);' and start the program with "-serverinstance 29".
		/// </summary>
		public static void Write(int instance, int port, int sslPort)
		{
			TestConfig.Write(instance, port, sslPort);
			var config = new SingleServerConfigReader().TryGetSingleServerConfig().Config;
			var camera = AddVirtualCamera(config);
			new CycledFileKeeper<CommonConfig>(MacroscopPaths.SingleServerConfFilePath, null, false, false).TrySaveData(config);
			Console.WriteLine("camera {0} added", camera.Id);
		}

		public void Dispose()
		{
			_lifecycle.StopServices();
		}

		private static RawFrameWrapper Next(DataQueue<FrameRef> queue)
		{
			var frame = queue.Dequeue(5000);
			Assert.NotNull(frame);
			return frame.FrameWrapper;
		}

		[Fact]
		public void ConfigCameraIsRefusedWithoutALicenceAndOnceCreatedDeliversNumberedJpegFramesAgainAfterARestart()
		{
			_lifecycle.StartServices();
			Assert.Null(ServerFacade.GetServerRealTimeCameraChannel(_camera.Id));

			var channel = _lifecycle.CreateChannel(_camera);
			Assert.Same(channel, ServerFacade.GetServerRealTimeCameraChannel(_camera.Id));
			var queue = new DataQueue<FrameRef>(10);
			channel.AttachFrameQueue(ChannelStreamTypes.MainStream, Guid.NewGuid(), queue);
			channel.StartReceivingFrames(ChannelStreamTypes.MainStream);
			var first = Next(queue);
			var second = Next(queue);
			Assert.IsType<RawMJPEGFrame>(first.Frame);
			Assert.Equal(first.Id.NumInSeq + 1, second.Id.NumInSeq);
			using (var picture = new Bitmap(new MemoryStream(first.Frame.UndecodedRefData.ToByteArray())))
				Assert.Equal(new Size(VirtualCameraService.Width, VirtualCameraService.Height), picture.Size);

			channel.StopReceivingFrames(ChannelStreamTypes.MainStream);
			Thread.Sleep(300);
			while (queue.Dequeue(0) != null) { }
			channel.StartReceivingFrames(ChannelStreamTypes.MainStream);
			Assert.Equal(second.Id.SeqId, Next(queue).Id.SeqId);
		}

		[Fact]
		public void PtzMoveOutputPulseAndTourReachTheVirtualCameraThroughTheChannelsCommands()
		{
			var channel = _lifecycle.CreateChannel(_camera);
			var camera = (VirtualCameraService)channel.CameraService;
			Action<ChannelCommand> send = command => channel.CommandProcessor.ExecCommand(command, true);
			Action<Func<bool>> until = done =>
			{
				for (var deadline = DateTime.Now.AddSeconds(20); !done() && DateTime.Now < deadline; )
					Thread.Sleep(20);
				Assert.True(done(), string.Format("pan {0}, tilt {1}, outputs {2}", camera.Pan, camera.Tilt, string.Join("", camera.Outputs)));
			};

			send(new MovePtzCommand(StreamTypes.Main, 5, -3));
			until(() => camera.Pan == 5 && camera.Tilt == -3);

			send(new SetDigitalPulsesCommand(2, new[] { new DigitalImpulse { Value = 1, DurationMs = 10 } }));
			until(() => camera.Outputs[1] == 1);
			Assert.Equal(new[] { 0, 1, 0, 0 }, camera.Outputs);

			// A new PTZ controller holds a tour back for its priority hold (15 s), and then the tour goes on.
			var tour = new PtzTour("round") { ContinueAfterTime = 0 };
			tour.AddState(new PtzTourState(3, 1));
			tour.AddState(new PtzTourState(2, 1));
			var bridge = channel.CommandProcessor.IpDeviceCommandsService;
			bridge.SetPtzController(camera.GetPtzController(), new List<PtzTour> { tour }, _camera.StreamsSettings);
			send(new StartTourPtzCommand(tour.Id));
			until(() => camera.Pan == 90);
			until(() => camera.Pan == 180);
		}

		/// <summary>
		/// The scenario of a channel of the program's config, run by the program's ScenarioRunner on an event that the
		/// server distributes: the preset and output actions (counted from 0) reach the camera, the save-frame action
		/// saves the channel's current frame (its lookup over the program's frame service). Archive recording has no
		/// recorder in the program, so the record action is not tried.
		/// </summary>
		[Fact]
		public void ScenarioActionsTurnTheCameraToItsPresetSetItsOutputAndSaveItsCurrentFrame()
		{
			var services = TestConfig.ProgramServices;
			var camera = AddVirtualCamera(services.GetService<ICommonConfigReader>().GetCommonConfig());
			var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
			camera.EventHandlers = new Dictionary<Guid, List<ScenarioAction>>
			{
				[typeof(ExternalEvent).GUID] = new List<ScenarioAction>
				{
					new ScenarioAction { Action = new SetCameraPresetInternalAction { PresetIndex = 2 } },
					new ScenarioAction { Action = new SetCameraOutputAction { OutputId = 1 } },
					new ScenarioAction { Action = new SaveFrameAction { FolderPath = folder } }
				}
			};
			var device = (VirtualCameraService)_lifecycle.CreateChannel(camera).CameraService;
			var runner = services.GetServices<IServerLifecycle>().OfType<Gardalor.Scenario.ScenarioRunner>().Single();
			runner.StartServices();
			try
			{
				ServerFacade.DistributeCoreEvent(CoreEvent.CreateChannelEvent(camera.Id, new ExternalEvent(), SystemInitiatorFactory.GetInitiator(SystemInitiatorTypes.Empty), EventCategories.None));
				Func<bool> saved = () => Directory.Exists(folder) && Directory.GetFiles(folder).Length > 0;
				for (var deadline = DateTime.Now.AddSeconds(20); !(saved() && device.Pan == 180 && device.Outputs[1] == 1) && DateTime.Now < deadline; )
					Thread.Sleep(20);
				Assert.Equal(180, device.Pan);
				Assert.Equal(new[] { 0, 1, 0, 0 }, device.Outputs);
				using (var frame = new Bitmap(Directory.GetFiles(folder).Single()))
					Assert.Equal(new Size(VirtualCameraService.Width, VirtualCameraService.Height), frame.Size);
			}
			finally
			{
				runner.StopServices();
				if (Directory.Exists(folder))
					Directory.Delete(folder, true);
			}
		}

		/// <summary>
		/// The messenger action of a channel's scenario, with the services that ActionDependencyInjector hands it: while
		/// the config disables the bot integration (a new user's config) the bot's lifecycle leaves the program's bot
		/// stand-in unconnected and the action, as the runner runs it, sends nothing; once enabled, the program's
		/// ScenarioRunner runs it on a channel event and the bot gets a notice for each bot user with the channel's
		/// name, the message and the channel's current frame as JPEG.
		/// </summary>
		[Fact]
		public void MessengerActionSendsEachBotUserTheChannelsNameMessageAndFrameOnlyWhileTheIntegrationIsOn()
		{
			var services = TestConfig.ProgramServices;
			var config = services.GetService<ICommonConfigReader>().GetCommonConfig();
			var camera = AddVirtualCamera(config);
			var action = new SendToMessengerAction { Message = "Gate opened", AttachFrame = true, BotUserTokens = { Guid.NewGuid(), Guid.NewGuid() } };
			camera.EventHandlers = new Dictionary<Guid, List<ScenarioAction>> { [typeof(ExternalEvent).GUID] = new List<ScenarioAction> { new ScenarioAction { Action = action } } };
			_lifecycle.CreateChannel(camera);
			var bot = (MessengerBot.MessengerBotService)services.GetService<IMessengerBotService>();
			var botLifecycle = services.GetServices<IServerLifecycle>().OfType<MessengerBotLifecycle>().Single();
			var runner = services.GetServices<IServerLifecycle>().OfType<Gardalor.Scenario.ScenarioRunner>().Single();
			Func<CoreEvent> channelEvent = () => CoreEvent.CreateChannelEvent(camera.Id, new ExternalEvent(), SystemInitiatorFactory.GetInitiator(SystemInitiatorTypes.Empty), EventCategories.None);
			botLifecycle.StartServices();
			runner.StartServices();
			try
			{
				ActionDependencyInjector.InjectDependencies(action); // as the runner does before it runs an action
				action.Run(channelEvent());
				Assert.Empty(bot.Notifications);

				config.BotServiceSettings.IsBotServiceIntegrationDisabled = false;
				botLifecycle.StartServices();
				ServerFacade.DistributeCoreEvent(channelEvent());
				for (var deadline = DateTime.Now.AddSeconds(40); bot.Notifications.Count < 2 && DateTime.Now < deadline; )
					Thread.Sleep(20);
				var sent = bot.Notifications;
				Assert.Equal(action.BotUserTokens, sent.Select(notice => notice.BotUserToken));
				foreach (var notice in sent)
				{
					Assert.Equal(new[] { camera.Name, "Gate opened" }, new[] { notice.ChannelName, notice.Message });
					var jpeg = Convert.FromBase64String(notice.Attachment);
					Assert.Equal(new byte[] { 0xFF, 0xD8 }, jpeg.Take(2));
					using (var frame = new Bitmap(new MemoryStream(jpeg)))
						Assert.Equal(new Size(VirtualCameraService.Width, VirtualCameraService.Height), frame.Size);
				}
			}
			finally
			{
				runner.StopServices();
				botLifecycle.StopServices();
				config.BotServiceSettings.IsBotServiceIntegrationDisabled = true;
			}
		}

		/// <summary>
		/// Sets output 2 of the channel it runs for, then marks that it went on.
		/// </summary>
		private class SetOutputTwo : InternalAction
		{
			public readonly ManualResetEventSlim Done = new ManualResetEventSlim();
			public override bool IsConfigurated => true;
			public override bool IsChannelIndependent => false;
			public override string Description => "output 2";

			public override void Run(CoreEvent chEvent)
			{
				ExecuteCommand(new SetDigitalOutputCommand(2, 1));
				Done.Set();
			}
		}

		[Fact]
		public void ScheduledCommandReachesTheChannelsCameraAndPassesOverAChannelTheServerDoesNotServe()
		{
			var camera = (VirtualCameraService)_lifecycle.CreateChannel(_camera).CameraService;
			var action = new SetOutputTwo();
			var task = new ScheduledOnceOnlyTask(DateTime.Now) { Actions = { action } };
			ActionHostFactory.Initialize(new CommonConfigHolder(new CommonConfig(""))); // as PluginHostFactory's InjectDependencies does

			task.Run(Guid.NewGuid());
			Assert.True(action.Done.Wait(5000));
			action.Done.Reset();
			task.Run(_camera.Id);
			Assert.True(action.Done.Wait(5000));
			for (var deadline = DateTime.Now.AddSeconds(10); camera.Outputs[1] != 1 && DateTime.Now < deadline; )
				Thread.Sleep(20);
			Assert.Equal(new[] { 0, 1, 0, 0 }, camera.Outputs);
		}

		[Fact]
		public void AGroupOnAPlanKeepsOnlyTheCamerasOfTheConfigInItsObjectsAndItsCount()
		{
			var channels = new ChannelsConfig();
			var channel = new SecChannel { Id = Guid.NewGuid(), Name = "Camera 2", DevTypeId = VirtualCameraDevType.TypeId };
			channels.AddChannel(null, channel);
			var kept = new Gis.CameraObject { ChannelId = channel.Id };
			var inner = new Gis.GroupingObject { Objects = { kept, new Gis.CameraObject { ChannelId = Guid.NewGuid() } } };
			var outer = new Gis.GroupingObject { Objects = { inner, new Gis.CameraObject { ChannelId = Guid.NewGuid() } } };
			SessionContext.SetCurrentCredentialsAndUser(ServerConnection.Default, new User { Name = "op", Group = new UserGroup { Name = "operators" } });
			try
			{
				var group = new GroupModel(outer);
				Assert.Equal(3, group.IncludedObjectsCount);
				Assert.True(new ObjectRuleChecker(channels).PassesRules(group));
				Assert.Equal(1, group.IncludedObjectsCount);
				Assert.Equal(new Gis.BaseObject[] { inner }, outer.Objects);
				Assert.Equal(new Gis.BaseObject[] { kept }, inner.Objects);
			}
			finally
			{
				SessionContext.ResetCredentials();
			}
		}
	}
}

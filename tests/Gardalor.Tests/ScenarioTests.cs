using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization.Formatters.Binary;
using Gardalor.Action_;
using Gardalor.Archiving;
using Gardalor.Config;
using Gardalor.Email;
using Gardalor.RealTimeFrameProviding;
using Gardalor.RealTimeFrameProviding.SaveableEvents.UserActions;
using Gardalor.Scenario;
using Xunit;

namespace Gardalor.Tests
{
	public class ScenarioTests
	{
		static ScenarioAction Reload(ScenarioAction action)
		{
			var formatter = new BinaryFormatter();
			using (var stream = new MemoryStream())
			{
				formatter.Serialize(stream, action);
				stream.Position = 0;
				return (ScenarioAction)formatter.Deserialize(stream);
			}
		}

		[Fact]
		public void ConditionsOfferOrderingOnlyForOrderedFieldTypes()
		{
			var provider = new ScenarioConditionComparisonProvider();
			Assert.Equal("Equal",
				string.Join(",", provider.GetAvailableComparisonsForCondition(new EventFieldDescription { Type = ArchiveDbDataType.Int32, OnlyExactEqualityComparer = true })));
			Assert.Equal("Equal,NotEqual,Like",
				string.Join(",", provider.GetAvailableComparisonsForCondition(new EventFieldDescription { Type = ArchiveDbDataType.String })));
			Assert.Equal(2, provider.GetAvailableComparisonsForCondition(new EventFieldDescription { Type = ArchiveDbDataType.Int32, EnumDescription = typeof(DayOfWeek) }).Count);
			Assert.True(provider.IsComparisonAvailable(ScenarioConditionComparison.SmallerOrEqual, new EventFieldDescription { Type = ArchiveDbDataType.Double }));
			Assert.False(provider.IsComparisonAvailable(ScenarioConditionComparison.Bigger, new EventFieldDescription { Type = ArchiveDbDataType.Guid }));
		}

		[Fact]
		public void LoadedActionGetsTheDefaultRepeatIntervalUnlessItIsAPause()
		{
			var alarm = Reload(new ScenarioAction { Action = new GenerateAlarmAction(), RepeatIntervalMs = 0, Conditions = null, Restrictions = null });
			Assert.Equal(ScenarioAction.DefaultRepeatInterval, alarm.RepeatIntervalMs);
			Assert.Empty(alarm.Conditions);
			Assert.NotNull(alarm.Restrictions);

			Assert.Equal(0, Reload(new ScenarioAction { Action = new PauseAction(), RepeatIntervalMs = 0 }).RepeatIntervalMs);
		}

		[Fact]
		public void AlarmActionTurnsTheEventIntoAnAlarmAndPassesTheMonitorLagOnlyWhenAsked()
		{
			var source = new StateRefreshEvent();
			var chEvent = CoreEvent.CreateChannelEvent(Guid.NewGuid(), source, SystemInitiatorFactory.GetInitiator(SystemInitiatorTypes.Empty), EventCategories.None);
			var raised = new System.Collections.Generic.List<(RawEvent Event, bool IsAlarm)>();
			var action = new GenerateAlarmAction { NeedActivateViewer = true, ArchiveCellLagOnAlarmMonitorSec = 15 };
			action.GenerateEvent = (e, isAlarm) => raised.Add((e, isAlarm));

			action.Run(chEvent);
			action.NeedUseVideoLagOnAlarmMonitor = true;
			action.Run(chEvent);

			Assert.Equal(EventCategories.Alarm, chEvent.EventCategory);
			var first = (OtherChannelAlarmEvent)raised[0].Event;
			Assert.True(raised[0].IsAlarm);
			Assert.Same(source, first.SourceEvent);
			Assert.True(first.NeedActivateViewer);
			Assert.Equal(0, first.ArchiveCellLagOnAlarmMonitorSec);
			Assert.Equal(15, ((OtherChannelAlarmEvent)raised[1].Event).ArchiveCellLagOnAlarmMonitorSec);
		}

		[Fact]
		public void ScenarioThreadsOfAnEventAreCappedStoppingTheOldestFirst()
		{
			var limiter = new ScenarioTaskLimiter(Guid.NewGuid());
			var threads = new System.Collections.Generic.List<Gardalor.Util.ThreadWrapper>();
			for (int i = 0; i < ScenarioTaskLimiter.MaxThreadsCount + 2; i++)
			{
				var thread = Gardalor.Util.ThreadWrapper.Run(args => System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite), "scenario");
				threads.Add(thread);
				limiter.AddThread(thread);
			}
			var finished = Gardalor.Util.ThreadWrapper.Run(args => { }, "done");
			finished.Join(5000);
			limiter.AddThread(finished);
			try
			{
				limiter.CheckAndStopOldThreadsIfNeed();
				Assert.Equal(ScenarioTaskLimiter.MaxThreadsCount, limiter.GetCountOfWorkingTask());
				Assert.False(threads[0].IsAlive);
				Assert.False(threads[1].IsAlive);
				Assert.True(threads[2].IsAlive);
			}
			finally
			{
				threads.ForEach(t => t.InterruptAndStop());
			}
		}

		[Fact]
		public void ActionsOfChannelsOnThemselvesAreTheSameScenarioWhateverTheChannel()
		{
			ScenarioAction OnSelf(Guid channel) => new ScenarioAction { OwnerChannelId = channel, ChannelIdList = { channel }, Action = new PauseAction() };
			Assert.Equal(OnSelf(Guid.NewGuid()), OnSelf(Guid.NewGuid()));

			var other = OnSelf(Guid.NewGuid());
			other.Conditions.Add(new ScenarioCondition { FieldOrderNum = 1, Value = 3 });
			Assert.NotEqual(OnSelf(Guid.NewGuid()), other);
		}

		static ScenarioAction When(string scenarioName, IAction action)
		{
			return new ScenarioAction { Action = action, Conditions = { new ScenarioCondition { FieldOrderNum = 8, Value = scenarioName } } };
		}

		/// <summary>
		/// Records the method and path of each request to 127.0.0.1 on the port.
		/// </summary>
		static HttpListener RecordRequests(int port, List<string> requests)
		{
			var http = new HttpListener();
			http.Prefixes.Add($"http://127.0.0.1:{port}/");
			http.Start();
			System.Threading.Tasks.Task.Run(() =>
			{
				while (http.IsListening)
				{
					var context = http.GetContext();
					lock (requests) requests.Add(context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath);
					context.Response.Close();
				}
			});
			return http;
		}

		[Fact]
		public void ChannelEventRunsTheScenariosWhoseConditionsHoldOnceInTheirRepeatInterval()
		{
			var port = EmailTests.FreePort();
			var requests = new List<string>();
			var smtp = new TcpListener(IPAddress.Loopback, 0);
			smtp.Start();
			using (RecordRequests(port, requests))
			using (var written = new TestConfig(EmailTests.FreePort(), EmailTests.FreePort()))
			try
			{
				var mail = EmailTests.ReceiveOneMail(smtp);
				var channel = new SecChannel { Id = Guid.NewGuid(), Name = "gate cam" };
				var channels = new ChannelsConfig();
				channels.AddChannel(null, channel);
				written.Config.SetChannelsConfig(channels);
				channel.EventHandlers = new Dictionary<Guid, List<ScenarioAction>>
				{
					[typeof(UserScenariosEvent).GUID] = new List<ScenarioAction>
					{
						When("open gate", new HttpRequestAction { Url = $"http://127.0.0.1:{port}/open", Method = HttpRequestMethod.Get }),
						When("close gate", new HttpRequestAction { Url = $"http://127.0.0.1:{port}/close", Method = HttpRequestMethod.Get })
					}
				};
				var email = new SendEmailAction
				{
					MailInfo = new MailInfo("cams@example.org", "guard@example.org", "Gate"),
					SmtpServers = new List<SmtpServer> { new SmtpServer { ServerAdress = "127.0.0.1", Port = ((IPEndPoint)smtp.LocalEndpoint).Port } },
					SelectedServerIndex = 0
				};
				channel.UserScenarios = new List<UserScenario> { new UserScenario { Id = Guid.NewGuid(), Name = "open gate", ScenarioActions = new List<ScenarioAction> { new ScenarioAction { Action = email } } } };
				Assert.True(new Gardalor.ConfigProviding.CycledFileKeeper<CommonConfig>(MacroscopPaths.SingleServerConfFilePath, null, false, false).TrySaveData(written.Config));
				// The container's config reader, as ServerModule makes it from the config file.
				var reader = new CommonConfigHolder(new Gardalor.ConfigProviding.SingleServerConfigReader().TryGetSingleServerConfig().Config);

				var distributor = new CoreEventDistributor();
				var runner = new ScenarioRunner(distributor, reader, new PluginHost(null, null, null, null));
				runner.StartServices();
				ICoreEventDistributor events = distributor;
				CoreEvent Raised(string name) => CoreEvent.CreateChannelEvent(channel.Id, new UserScenariosEvent { ScenarioName = name }, SystemInitiatorFactory.GetInitiator(SystemInitiatorTypes.Empty), EventCategories.None);
				events.DistributeCoreEvent(Raised("open gate"));
				events.DistributeCoreEvent(Raised("open gate"));
				events.DistributeCoreEvent(Raised("other"));

				Assert.True(mail.Wait(10000));
				Assert.Contains("RCPT TO:<guard@example.org>", mail.Result);
				Assert.Contains("UserScenariosEvent " + channel.Id, mail.Result);
				System.Threading.Thread.Sleep(1000);
				runner.StopServices();
				lock (requests) Assert.Equal(new[] { "GET /open" }, requests);
			}
			finally
			{
				smtp.Stop();
			}
		}

		[Fact]
		public void ConditionsCompareTheNamedEventFieldAndAllMustHold()
		{
			var host = new PluginHost(null, null, null, null);
			var record = host.EventDescriptions[typeof(EnableRecordEvent).GUID];
			var scenario = host.EventDescriptions[typeof(UserScenariosEvent).GUID];
			bool Met(EventDescription description, RawEvent raw, params ScenarioCondition[] conditions)
			{
				var action = new ScenarioAction();
				action.Conditions.AddRange(conditions);
				return ScenarioRunner.AreConditionsMet(action, raw, description);
			}
			ScenarioCondition On(int field, ScenarioConditionComparison comparison, object value) => new ScenarioCondition { FieldOrderNum = field, Comparison = comparison, Value = value };

			var fiveSeconds = new EnableRecordEvent(5000);
			Assert.True(Met(record, fiveSeconds, On(8, ScenarioConditionComparison.Bigger, 4999L), On(8, ScenarioConditionComparison.SmallerOrEqual, "5000")));
			Assert.False(Met(record, fiveSeconds, On(8, ScenarioConditionComparison.Bigger, 4999), On(8, ScenarioConditionComparison.NotEqual, 5000)));
			Assert.True(Met(record, fiveSeconds, new ScenarioCondition { Value = 1 }, On(8, ScenarioConditionComparison.Equal, null)));
			Assert.False(Met(record, fiveSeconds, On(9, ScenarioConditionComparison.Equal, 1)));
			Assert.False(Met(null, fiveSeconds, On(8, ScenarioConditionComparison.Equal, 5000)));

			var named = new UserScenariosEvent { ScenarioName = "Open Gate" };
			Assert.True(Met(scenario, named, On(8, ScenarioConditionComparison.Like, "gate")));
			Assert.False(Met(scenario, named, On(8, ScenarioConditionComparison.Equal, "open gate")));
			Assert.True(Met(scenario, new UserScenariosEvent(), On(8, ScenarioConditionComparison.NotEqual, "x")));
			Assert.False(Met(scenario, new UserScenariosEvent(), On(8, ScenarioConditionComparison.Like, "x")));
		}

		[Fact]
		public void ExternalApplicationsAreAllowedInTheScriptsFolderAndItsSubfoldersOnly()
		{
			bool Allowed(string path) => new RunExternalApplicationAction { AppPath = path }.IsAppLocatedInAllowedDirectory();
			Assert.True(Allowed(Path.Combine(MacroscopPaths.ScriptsPath, "alarm.sh")));
			Assert.True(Allowed(Path.Combine(MacroscopPaths.ScriptsPath, "night", "alarm.sh")));
			Assert.False(Allowed(Path.Combine(MacroscopPaths.ScriptsPath + "Old", "alarm.sh")));
		}
	}
}

using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using Autofac;
using Gardalor.Action_;
using Gardalor.Config;
using Gardalor.ConfigProviding;
using Gardalor.Schedule;
using Xunit;

namespace Gardalor.Tests
{
	// The classes that write a TestConfig share its server instance folder, so they run one at a time.
	[Collection(nameof(TestConfig))]
	public class ScheduleTests
	{
		static void Planned(ScheduledTask task, DateTime now, out DateTime? next, out DateTime? prev)
		{
			task.GetPlannedRunDateTime(now, out next, out prev);
		}

		[Fact]
		public void IntervalTaskRunsOnWholeStepsFromItsStart()
		{
			var task = new ScheduledByIntervalTask(new DateTime(2026, 3, 2, 10, 0, 0), 10, ScheduledByIntervalTask.IntervalUnit.Minutes);
			Assert.Equal(600u, task.IntervalS);
			Planned(task, new DateTime(2026, 3, 2, 10, 25, 0), out var next, out var prev);
			Assert.Equal(new DateTime(2026, 3, 2, 10, 30, 0), next);
			Assert.Equal(new DateTime(2026, 3, 2, 10, 20, 0), prev);

			Planned(task, new DateTime(2026, 3, 2, 9, 0, 0), out next, out _);
			Assert.Equal(new DateTime(2026, 3, 2, 10, 0, 0), next);
		}

		[Fact]
		public void DailyTaskSkipsDaysByItsIntervalAndIsNotBeforeItsStart()
		{
			var task = new ScheduledEveryDayTask(new DateTime(2026, 3, 1, 8, 0, 0)) { DayInterval = 2 };
			Planned(task, new DateTime(2026, 3, 4, 12, 0, 0), out var next, out var prev);
			Assert.Equal(new DateTime(2026, 3, 5, 8, 0, 0), next);
			Assert.Equal(new DateTime(2026, 3, 3, 8, 0, 0), prev);

			task.DayInterval = 0;
			Assert.Equal(1, task.DayInterval);
		}

		[Fact]
		public void WeeklyTaskRunsOnItsDaysOfEveryOtherWeek()
		{
			// 2026-03-02 is a Monday.
			var task = new ScheduledEveryWeekTask(new DateTime(2026, 3, 2, 9, 0, 0)) { WeekInterval = 2 };
			task.AddDay(DayOfWeek.Monday);
			task.AddDay(DayOfWeek.Friday);
			task.AddDay(DayOfWeek.Friday);
			Assert.Equal(2, task.GetDaysList().Count);

			Planned(task, new DateTime(2026, 3, 4, 12, 0, 0), out var next, out var prev);
			Assert.Equal(new DateTime(2026, 3, 6, 9, 0, 0), next);
			Assert.Equal(new DateTime(2026, 3, 2, 9, 0, 0), prev);

			Planned(task, new DateTime(2026, 3, 7, 12, 0, 0), out next, out prev);
			Assert.Equal(new DateTime(2026, 3, 16, 9, 0, 0), next);
			Assert.Equal(new DateTime(2026, 3, 6, 9, 0, 0), prev);
		}

		[Fact]
		public void WeeklyTaskOnSundaysIsNextDueTheFollowingSunday()
		{
			var task = new ScheduledEveryWeekTask(new DateTime(2026, 3, 2, 9, 0, 0));
			task.AddDay(DayOfWeek.Sunday);
			Planned(task, new DateTime(2026, 3, 8, 12, 0, 0), out var next, out var prev);
			Assert.Equal(new DateTime(2026, 3, 8, 9, 0, 0), prev);
			Assert.Equal(new DateTime(2026, 3, 15, 9, 0, 0), next);
		}

		[Fact]
		public void WeeklyTaskWithDaysPickedOutOfOrderRunsOnTheNextOfThem()
		{
			var task = new ScheduledEveryWeekTask(new DateTime(2026, 3, 2, 9, 0, 0));
			task.AddDay(DayOfWeek.Friday);
			task.AddDay(DayOfWeek.Monday);
			Planned(task, new DateTime(2026, 3, 7, 12, 0, 0), out var next, out var prev);
			Assert.Equal(new DateTime(2026, 3, 9, 9, 0, 0), next);
			Assert.Equal(new DateTime(2026, 3, 6, 9, 0, 0), prev);
		}

		[Fact]
		public void MonthlyTaskClampsDaysToTheMonthAndWrapsAroundTheYear()
		{
			var task = new ScheduledEveryMonthTask(new DateTime(2022, 1, 1, 7, 30, 0));
			task.AddMonth(2);
			task.AddMonth(4);
			task.AddDay(31);
			Planned(task, new DateTime(2023, 2, 10), out var next, out var prev);
			Assert.Equal(new DateTime(2023, 2, 28, 7, 30, 0), next);
			Assert.Equal(new DateTime(2022, 4, 30, 7, 30, 0), prev);

			Planned(task, new DateTime(2023, 5, 1), out next, out _);
			Assert.Equal(new DateTime(2024, 2, 29, 7, 30, 0), next);
		}

		[Fact]
		public void MonthlyTaskWithDaysAndMonthsPickedOutOfOrderRunsOnTheNearestOfThem()
		{
			var task = new ScheduledEveryMonthTask(new DateTime(2022, 1, 1, 7, 30, 0));
			task.AddMonth(4);
			task.AddMonth(2);
			task.AddDay(20);
			task.AddDay(5);
			Planned(task, new DateTime(2023, 3, 10), out var next, out var prev);
			Assert.Equal(new DateTime(2023, 4, 5, 7, 30, 0), next);
			Assert.Equal(new DateTime(2023, 2, 20, 7, 30, 0), prev);

			Planned(task, new DateTime(2023, 1, 10), out next, out prev);
			Assert.Equal(new DateTime(2023, 2, 5, 7, 30, 0), next);
			Assert.Equal(new DateTime(2022, 4, 20, 7, 30, 0), prev);
		}

		[Fact]
		public void MissedRunIsCaughtUpOnlyWhenAskedAndNotAlreadyDone()
		{
			var task = new ScheduledEveryDayTask(new DateTime(2026, 3, 1, 8, 0, 0));
			var now = new DateTime(2026, 3, 4, 12, 0, 0);
			Assert.False(task.IsNeedToRunToday(now, null));

			task.RunEvenAfterTime = true;
			Assert.True(task.IsNeedToRunToday(now, null));
			Assert.True(task.IsNeedToRunToday(now, new DateTime(2026, 3, 3, 8, 0, 0)));
			Assert.False(task.IsNeedToRunToday(now, new DateTime(2026, 3, 4, 8, 0, 5)));

			var later = new ScheduledEveryDayTask(new DateTime(2026, 3, 1, 18, 0, 0));
			Assert.True(later.IsNeedToRunToday(now, null));
		}

		/// <summary>
		/// Saves the channel with its task in the config written as a user's would be, reads it back as
		/// ServerModule reads the config file, and starts the program's schedule lifecycle on it; the channel,
		/// which the server serves only under a licence, is handed to it directly unless it is live (the start takes it then).
		/// </summary>
		internal static ScheduledTasksLifecycle StartSchedule(TestConfig written, SecChannel channel, ScheduledTask task)
		{
			var channels = new ChannelsConfig();
			channels.AddChannel(null, channel);
			written.Config.SetChannelsConfig(channels);
			channel.SheduledTasksList.Add(task);
			Assert.True(new CycledFileKeeper<CommonConfig>(MacroscopPaths.SingleServerConfFilePath, null, false, false).TrySaveData(written.Config));
			var reader = new CommonConfigHolder(new SingleServerConfigReader().TryGetSingleServerConfig().Config);
			// The field injector over the container's config reader, as ApplicationHost sets it.
			var container = new ContainerBuilder();
			container.RegisterInstance<ICommonConfigReader>(reader);
			FieldDependenciesInjectorProvider.Initialize(new AutofacFieldInjector(container.Build()));
			var lifecycle = new ScheduledTasksLifecycle(reader);
			lifecycle.StartServices();
			if (!VideoServerFacade.IsProviderAvailable || VideoServerFacade.GetServerRealTimeCameraChannel(channel.Id) == null)
				lifecycle.StartChannel(reader.GetCommonConfig().ChannelsConfig.GetChannel(channel.Id));
			return lifecycle;
		}

		[Fact]
		public void ChannelsIntervalTaskRunsItsActionAtItsTimeUntilTheServerStops()
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			var port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			using (var http = new HttpListener())
			using (var written = new TestConfig(port + 1, port + 2))
			{
				http.Prefixes.Add($"http://127.0.0.1:{port}/");
				http.Start();
				var start = DateTime.Now.AddSeconds(3);
				var task = new ScheduledByIntervalTask(start, 2, ScheduledByIntervalTask.IntervalUnit.Seconds) { TaskName = "open gate" };
				task.Actions.Add(new HttpRequestAction { Url = $"http://127.0.0.1:{port}/open", Method = HttpRequestMethod.Get });
				var lifecycle = StartSchedule(written, new SecChannel { Id = Guid.NewGuid(), Name = "gate cam" }, task);
				try
				{
					var request = http.GetContextAsync();
					Assert.False(request.Wait((int)Math.Max(0, (start - DateTime.Now).TotalMilliseconds - 300)));
					Assert.True(request.Wait(10000));
					Assert.Equal("/open", request.Result.Request.Url.AbsolutePath);
					request.Result.Response.Close();
					// Stopped with the server, the task runs no more.
					lifecycle.StopServices();
					Assert.False(http.GetContextAsync().Wait(3000));
				}
				finally
				{
					lifecycle.StopServices();
				}
			}
		}

		[Fact]
		public void PoolMovesATaskThatIsNotDueToItsNextStartOrDropsItForToday()
		{
			var pool = new SchedulePool(Guid.NewGuid(), new List<ScheduledTask>(), "tests", "", "");
			var now = new DateTime(2026, 3, 4, 12, 0, 0);
			var hourly = new ScheduledByIntervalTask(new DateTime(2026, 3, 4, 9, 30, 0), 1, ScheduledByIntervalTask.IntervalUnit.Hours);
			Assert.False(pool.TryStartFirstTaskFromList(now, hourly, new Dictionary<ScheduledTask, DateTime>()));
			Assert.Equal(new DateTime(2026, 3, 4, 12, 30, 0), hourly.LocalStartDateTime);

			var daily = new ScheduledEveryDayTask(new DateTime(2026, 3, 1, 8, 0, 0)) { RunEvenAfterTime = true };
			var ranAt = new Dictionary<ScheduledTask, DateTime> { { daily, new DateTime(2026, 3, 4, 8, 0, 1) } };
			Assert.False(pool.TryStartFirstTaskFromList(now, daily, ranAt));
			Assert.Equal(new DateTime(2026, 3, 5, 8, 0, 0), daily.LocalStartDateTime);
		}
	}
}

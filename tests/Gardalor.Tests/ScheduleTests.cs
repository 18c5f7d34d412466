using System;
using System.Collections.Generic;
using Gardalor.Schedule;
using Xunit;

namespace Gardalor.Tests
{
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

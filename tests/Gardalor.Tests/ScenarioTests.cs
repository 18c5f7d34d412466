using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Gardalor.Action_;
using Gardalor.Archiving;
using Gardalor.RealTimeFrameProviding;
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
	}
}

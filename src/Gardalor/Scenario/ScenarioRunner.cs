using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Gardalor.Action_;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;
using Gardalor.RealTimeFrameProviding.SaveableEvents.UserActions;
using Gardalor.Util;

namespace Gardalor.Scenario
{
	/// <summary>
	/// Runs the scenarios of the events that the event distributor hands on: the event handlers of
	/// the event's channel for the event's type (SecChannel.EventHandlers), the user scenario that a
	/// UserScenariosEvent names (SecChannel.UserScenarios), and the system actions of a server-wide
	/// event (CommonConfig.SystemActionsSettings). An action runs when its configured conditions
	/// hold for the event and its repeat interval has passed since it last ran. Each event type's
	/// runs go on threads that its ScenarioTaskLimiter caps.
	/// </summary>
	internal class ScenarioRunner : IServerLifecycle
	{
		private readonly CoreEventDistributor _distributor;
		private readonly ICommonConfigReader _configReader;
		private readonly PluginHost _pluginHost;
		private readonly Dictionary<Guid, ScenarioTaskLimiter> _limiters = new Dictionary<Guid, ScenarioTaskLimiter>();
		private readonly Dictionary<string, DateTime> _lastRuns = new Dictionary<string, DateTime>();

		/// <summary>
		/// The plugin host's catalogue describes the fields of each event type that conditions name.
		/// </summary>
		public ScenarioRunner(CoreEventDistributor distributor, ICommonConfigReader configReader, PluginHost pluginHost)
		{
			_distributor = distributor;
			_configReader = configReader;
			_pluginHost = pluginHost;
			LogHost.ApplicationLogger.LogInfo("Scenario runner created.");
		}

		public void StartServices()
		{
			ActionHostFactory.Initialize(_configReader);
			ActionDependencyInjector.CommonConfigReader = _configReader;
			_distributor.EventDistributed += OnEvent;
		}

		public void StopServices()
		{
			_distributor.EventDistributed -= OnEvent;
		}

		private void OnEvent(CoreEvent coreEvent)
		{
			try
			{
				if (coreEvent.RawEvent == null || !_configReader.ConfigExists)
					return;
				var config = _configReader.GetCommonConfig();
				var eventId = coreEvent.RawEvent.GetType().GUID;
				if (coreEvent.ChannelId == CoreEvent.SystemEventId)
				{
					List<SystemInternalAction> systemActions;
					if (config.SystemActionsSettings.SystemEventToActionsMap.TryGetValue(eventId, out systemActions) && systemActions.Count > 0)
						StartThread(eventId, new SystemActionRunThreadArg(eventId, systemActions, coreEvent), RunSystemActions);
					return;
				}

				var channel = config.ChannelsConfig.GetChannel(coreEvent.ChannelId);
				if (channel == null)
					return;
				EventDescription description;
				_pluginHost.EventDescriptions.TryGetValue(eventId, out description);
				var runList = new List<ScenarioAction>();
				List<ScenarioAction> handlers;
				if (channel.EventHandlers != null && channel.EventHandlers.TryGetValue(eventId, out handlers))
					runList.AddRange(handlers.Where((action, i) => IsDue(channel.Id + "/" + eventId + "/" + i, action, coreEvent.RawEvent, description)));
				var scenarioEvent = coreEvent.RawEvent as UserScenariosEvent;
				if (scenarioEvent != null && channel.UserScenarios != null)
				{
					foreach (var scenario in channel.UserScenarios.Where(s => s.Name == scenarioEvent.ScenarioName && s.ScenarioActions != null))
						runList.AddRange(scenario.ScenarioActions.Where((action, i) => IsDue(channel.Id + "/" + scenario.Id + "/" + i, action, coreEvent.RawEvent, description)));
				}
				if (runList.Count > 0)
					StartThread(eventId, new ScenarioRunThreadArg(eventId, runList, coreEvent), RunScenario);
			}
			catch (Exception exc)
			{
				LogHost.LogException(exc, "Scenarios of the event were not run");
			}
		}

		/// <summary>
		/// True when the action's conditions hold and its repeat interval has passed since its last
		/// run, which it then marks.
		/// </summary>
		private bool IsDue(string key, ScenarioAction scenarioAction, RawEvent rawEvent, EventDescription description)
		{
			if (scenarioAction.Action == null || !AreConditionsMet(scenarioAction, rawEvent, description))
				return false;
			lock (_lastRuns)
			{
				DateTime lastRun;
				var now = DateTime.UtcNow;
				if (_lastRuns.TryGetValue(key, out lastRun) && now < lastRun.AddMilliseconds(scenarioAction.RepeatIntervalMs))
					return false;
				_lastRuns[key] = now;
				return true;
			}
		}

		/// <summary>
		/// Every configured condition must hold for the event's field that its FieldOrderNum names
		/// (the field's key in the event type's FieldsDescription); a condition on a field that the
		/// event does not carry fails. Like finds the value in the field's text, whatever the case.
		/// </summary>
		internal static bool AreConditionsMet(ScenarioAction scenarioAction, RawEvent rawEvent, EventDescription description)
		{
			foreach (var condition in scenarioAction.Conditions.Where(c => c.IsConfigured))
			{
				EventFieldDescription field;
				if (description == null || !description.FieldsDescription.TryGetValue(condition.FieldOrderNum, out field) || field.FieldInfo == null)
					return false;
				var fieldValue = field.FieldInfo.GetValue(rawEvent);
				if (fieldValue == null)
					return condition.Comparison == ScenarioConditionComparison.NotEqual;
				if (condition.Comparison == ScenarioConditionComparison.Like)
				{
					if (fieldValue.ToString().IndexOf(condition.Value.ToString(), StringComparison.OrdinalIgnoreCase) < 0)
						return false;
					continue;
				}
				var value = condition.Value is IConvertible && fieldValue is IConvertible
					? Convert.ChangeType(condition.Value, fieldValue.GetType(), CultureInfo.InvariantCulture)
					: condition.Value;
				var order = condition.Comparison == ScenarioConditionComparison.Equal || condition.Comparison == ScenarioConditionComparison.NotEqual
					? (Equals(fieldValue, value) ? 0 : 1)
					: Comparer.Default.Compare(fieldValue, value);
				bool met;
				switch (condition.Comparison)
				{
					case ScenarioConditionComparison.Equal: met = order == 0; break;
					case ScenarioConditionComparison.NotEqual: met = order != 0; break;
					case ScenarioConditionComparison.Bigger: met = order > 0; break;
					case ScenarioConditionComparison.BiggerOrEqual: met = order >= 0; break;
					case ScenarioConditionComparison.Smaller: met = order < 0; break;
					default: met = order <= 0; break;
				}
				if (!met)
					return false;
			}
			return true;
		}

		private void StartThread(Guid eventId, object threadArg, ThreadWorkFunc workFunc)
		{
			lock (_limiters)
			{
				ScenarioTaskLimiter limiter;
				if (!_limiters.TryGetValue(eventId, out limiter))
					_limiters[eventId] = limiter = new ScenarioTaskLimiter(eventId);
				limiter.AddThread(ThreadWrapper.RunWithParameter(threadArg, workFunc, "Scenario " + eventId));
				limiter.CheckAndStopOldThreadsIfNeed();
			}
		}

		/// <summary>
		/// The actions run one after another; an action for channels runs for each channel of its
		/// list (the event's channel when the list is empty), any other once for the event's channel.
		/// </summary>
		private void RunScenario(ThreadArgs threadArgs)
		{
			var arg = (ScenarioRunThreadArg)threadArgs.Parameter;
			foreach (var scenarioAction in arg.RunList)
			{
				if (threadArgs.CancellationToken.IsCancellationRequested)
					return;
				var action = scenarioAction.Action as InternalAction;
				if (action == null || !action.IsConfigurated)
					continue;
				var channelIds = action.IsChannelIndependent || scenarioAction.ChannelIdList.Count == 0
					? new List<Guid> { arg.Event.ChannelId }
					: scenarioAction.ChannelIdList;
				foreach (var channelId in channelIds)
					RunAction(action, channelId, arg.Event);
			}
		}

		private void RunSystemActions(ThreadArgs threadArgs)
		{
			var arg = (SystemActionRunThreadArg)threadArgs.Parameter;
			foreach (var action in arg.RunList.Where(a => a != null && a.IsConfigurated))
			{
				if (threadArgs.CancellationToken.IsCancellationRequested)
					return;
				RunAction(action, arg.Event.ChannelId, arg.Event);
			}
		}

		/// <summary>
		/// The action gets its services (ActionDependencyInjector), the channel's action host, the
		/// channel's command processor for its commands and the distributor for the events it raises.
		/// </summary>
		private void RunAction(InternalAction action, Guid channelId, CoreEvent coreEvent)
		{
			try
			{
				ActionDependencyInjector.InjectDependencies(action);
				action.Initialize(ActionHostFactory.Create(channelId));
				action.ExecuteCommand = command =>
				{
					var channel = ActionDependencyInjector.RtChannelsProvider == null ? null : ActionDependencyInjector.RtChannelsProvider.GetRealTimeCameraChannel(channelId);
					if (channel == null)
					{
						LogHost.LogErrorMessage("Scenario command " + command.GetType().Name + ": channel " + channelId + " is not live");
						return;
					}
					command.ChannelId = channelId;
					channel.CommandProcessor.ExecCommand(command, true);
				};
				action.GenerateEvent = (rawEvent, generateAlarm) => _distributor.DistributeCoreEvent(CoreEvent.CreateChannelEvent(channelId, rawEvent,
					coreEvent.EventInitiator, generateAlarm ? EventCategories.Alarm : EventCategories.None));
				action.Run(coreEvent);
			}
			catch (Exception exc)
			{
				LogHost.LogException(exc, "Scenario action " + action.GetType().Name + " failed on channel " + channelId);
			}
		}
	}
}

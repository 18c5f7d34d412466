/*
 * Describes one scenario step: the action to run, its target channels or broadcast, repeat
 * interval, conditions and run restrictions. Equals decides whether two steps count as duplicates,
 * and the deserialization hook fills in defaults that older serialized data may lack.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;

using Gardalor.Action_;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Util;

namespace Gardalor.Scenario
{
	[Serializable]
	[GardalorSerializable]
	public class ScenarioAction
	{
		public const int DefaultRepeatInterval = 5000;

		public bool UseBroadcast;

		public List<Guid> ChannelIdList = new List<Guid>();

		public Guid OwnerChannelId;

		public IAction Action;

		/// <summary>
		/// OptionalField lets older data without this field deserialize, but field initializers do
		/// not run then, so it arrives as 0 and is restored in OnDeserializedMethod.
		/// </summary>
		[System.Runtime.Serialization.OptionalField]
		public int RepeatIntervalMs = DefaultRepeatInterval;

		public List<ScenarioCondition> Conditions = new List<ScenarioCondition>();

		[System.Runtime.Serialization.OptionalField]
		public ScenarioRunRestrictions Restrictions = new ScenarioRunRestrictions();

		public override bool Equals(object obj)
		{
			// Also returns false for null, before any cast.
			if (!(obj is ScenarioAction))
			{
				return false;
			}

			if (this == obj)
			{
				return true;
			}

			var scenarioAction = (ScenarioAction)obj;

			// True only when both steps target exactly their own owner channel; the channel lists
			// are then skipped, so A targeting [A] equals B targeting [B].
			bool isThisActionForSelf = ChannelIdList.Count == 1
									   && scenarioAction.ChannelIdList.Count == 1
									   && ChannelIdList[0] == OwnerChannelId
									   && scenarioAction.ChannelIdList[0] == scenarioAction.OwnerChannelId;

			bool isSameBroadcastType = UseBroadcast == scenarioAction.UseBroadcast;

			if (isThisActionForSelf)
			{
				return isSameBroadcastType && EqualityHelper.AreObjectsTheSame(Conditions, scenarioAction.Conditions)
						&& EqualityHelper.AreObjectsTheSame(Action, scenarioAction.Action);
			}

			bool isSameChannelIdLists = EqualityHelper.AreObjectsTheSame(ChannelIdList, scenarioAction.ChannelIdList);

			// Outside the self case, two broadcast actions or identical channel lists are
			// enough. Conditions and action must match in both cases.
			return (isSameBroadcastType && UseBroadcast || isSameChannelIdLists) && EqualityHelper.AreObjectsTheSame(Conditions, scenarioAction.Conditions) 
						&& EqualityHelper.AreObjectsTheSame(Action, scenarioAction.Action);
		}

		[System.Runtime.Serialization.OnDeserialized]
		// ReSharper disable once UnusedParameter.Local
		void OnDeserializedMethod(System.Runtime.Serialization.StreamingContext context)
		{
			if (ChannelIdList == null)
			{
				ChannelIdList = new List<Guid>();
			}

			if (Conditions == null)
			{
				Conditions = new List<ScenarioCondition>();
			}

			// A zero interval is treated as missing; for example, an old non-pause step read back
			// with 0 gets 5000, while a PauseAction keeps 0.
			var hasRepeatInterval = RepeatIntervalMs != 0;

			var isNotPauseAction = !(Action is PauseAction);

			// Установка 5-ти сек задержки по умолчанию было добавлено в версии 1.4 и это не совсем очевидный момент для пользователей
			if (!hasRepeatInterval && isNotPauseAction)
			{
				RepeatIntervalMs = DefaultRepeatInterval;
			}

			if (Restrictions == null)
			{
				Restrictions = new ScenarioRunRestrictions();
			}
		}
	}
}

/*
 * Declares a base event for a monitoring zone and two concrete events for a zone turning active or
 * inactive. The base constructor stores the zone frame in the inherited Rect and stores the zone
 * id. The subclasses only add a text description. Each description asks the converter for the
 * zone's display name and falls back to a localized not-found string when the lookup fails. It
 * then prefixes a localized comment.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using Gardalor.Events;
using Localization;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.Analysis.ActivityMonitoring
{
	[Serializable]
	public abstract class ActivityMonitoringBaseEvent : RectContainingEvent
	{
        /// <summary>
        /// Protected, so only subclasses construct it. Rect is inherited from RectContainingEvent.
        /// </summary>
        protected ActivityMonitoringBaseEvent(Rect zoneFrame, Guid zoneId)
		{
            Rect = zoneFrame;
			ZoneId = zoneId;
		}

        [EventFieldLocalizedName("MacroscopSDK.ZoneDefaultName")]
		[EventFieldSaveableOrScenariesUsable(4, false, true)]
        [EventGuidDescriptionForVideoAnalystZones("C1E048A3-362B-4902-B588-51EA50A4B497")]
		public Guid ZoneId;
	}

	// Тревога (выходит из неактивного состояния в активное)
	[Serializable]
	[EventTreePath(new string[]
	{
		"EventTree.Analysers",
		"EventTree.ActivityMonitoring"
	})]
	[Guid("74B6545A-08C7-4175-BDE0-917B54133BCF")]
    [EventLocalizedName("Plugins.ActivityMonitoring.ActiveZoneName")]
    [EventNotUseInScenarios]
    [EventSaveable(EventSaveMode.Wide, "ActivityMonitoring", EventGenerationFrequency.Rare)]
	public class ActivityMonitoringActiveEvent : ActivityMonitoringBaseEvent
	{
        public ActivityMonitoringActiveEvent(Rect zoneFrame, Guid zoneId)
            : base(zoneFrame, zoneId)
		{
		}

		public override EventTextDescription GetDescription(IToStringConverter converter)
		{
			string zoneName;
			// If the converter cannot resolve ZoneId, zoneName becomes the localized not-found
			// text, so a description is always produced.
			if (!converter.TryConvertToVideoAnalystZoneNameWithPredifiendChannelId(ZoneId, out zoneName))
			{
                zoneName = Strings.UnifiedLog.UnfindedZoneName;
			}

            // The result has the form <comment>: "<zone name>", with the name in double quotes.
            return new EventTextDescription(
                $"{Strings.Plugins.ActivityMonitoring.ActiveZoneEventComment}: \"{zoneName}\"");
		}
	}

	// Нет тревоги (выходит из активного состояния в неактивное)
	[Serializable]
	[EventTreePath(new string[]
	{
		"EventTree.Analysers",
		"EventTree.ActivityMonitoring"
	})]
	[Guid("463FB0AF-4273-40A1-BD42-90CE564D847A")]
    [EventLocalizedName("Plugins.ActivityMonitoring.InactiveZoneName")]
    [EventIsUsedInHttpApi]
    [EventSaveable(EventSaveMode.Wide, "ActivityMonitoring", EventGenerationFrequency.Rare)]
	public class ActivityMonitoringInactiveEvent : ActivityMonitoringBaseEvent
	{
        public ActivityMonitoringInactiveEvent(Rect zoneFrame, Guid zoneId)
            : base(zoneFrame, zoneId)
		{
		}

		public override EventTextDescription GetDescription(IToStringConverter converter)
		{
			string zoneName;
			// Uses the same lookup and fallback as the active event; only the localized prefix
			// differs.
			if (!converter.TryConvertToVideoAnalystZoneNameWithPredifiendChannelId(ZoneId, out zoneName))
			{
                zoneName = Strings.UnifiedLog.UnfindedZoneName;
			}

            return new EventTextDescription(
                $"{Strings.Plugins.ActivityMonitoring.InactiveZoneEventComment}: \"{zoneName}\"");
		}

	}
}

/*
 * Declares three tampering events. Each one only stores a caller-supplied comment. The alert event
 * carries attributes for saving, default alarm and HTTP API use. The on-screen and no-alert events
 * are marked as not used in scenarios. Only the alert event overrides its description.
 */
using System;
using System.Runtime.InteropServices;
using Gardalor.Events;
using Localization;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Analysis.Tampering;

namespace Gardalor.Analysis.Tampering
{
    [EventTreePath(
        new[] {
            "EventTree.Analysers"
        }
    )]
    [Serializable]
    [Guid("1EA1D5E9-5D33-4BFC-8C29-C934B0DBCEFB")]
    [EventLocalizedName("Plugins.Tampering.EventName")]
    [EventGeneratesAlarmByDefault]
    [EventSaveable(EventSaveMode.Narrow, "Tampering", EventGenerationFrequency.Rare)]
    [EventIsUsedInHttpApi]
    public class TamperingAlertEvent : RawEvent
    {
        public TamperingAlertEvent(string comment)
        {
            Comment = comment;
        }

        // Returns the same localized text for every instance and uses neither Comment nor the
        // converter.
        public override EventTextDescription GetDescription(IToStringConverter converter)
        {
            return new EventTextDescription(Strings.Plugins.Tampering.TamperingDetectedEventComment);
        }
    }

    [EventLocalizedName("Plugins.Tampering.EventName")]
    [Guid("8EBF631A-4372-42D7-A08A-F49C9C4808DA")]
    [EventNotUseInScenarios]
    [Serializable]
    public class TamperingOnScreenEvent : RawEvent
    {
        public TamperingOnScreenEvent(string comment)
        {
            Comment = comment;
        }
    }

    [EventLocalizedName("Plugins.Tampering.EventName")]
    [Guid("F2A10942-6A3C-4DDA-B885-2B5AAB5E158B")]
    [EventNotUseInScenarios]
    [Serializable]
    public class TamperingNoAlertEvent : RawEvent
    {
        public TamperingNoAlertEvent(string comment)
        {
            Comment = comment;
        }
    }
}

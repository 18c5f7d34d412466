/*
 * Defines a user action event whose attributes place it under the User and Actions branches of the
 * event tree. They also give it a localized name, save it to the log under a fixed key and keep it
 * out of scenarios.
 */
namespace Gardalor.RealTimeFrameProviding
{
    using System;
    using System.Runtime.InteropServices;

    using Gardalor.Events;

    using Localization;

    [Serializable]
    [GardalorSerializable]
    [Guid("4B344D14-C568-4F79-8E5B-044FBD41525C")]
    [EventTreePath("EventTree.User", "EventTree.Actions")]
    [EventLocalizedName("UnifiedLog.EnterRealtimeEventName")]
    [EventSaveable(EventSaveMode.AddToLog, "EnterRealtime")]
    [EventNotUseInScenarios]
    public class EnterRealtimeEvent : RawEvent
    {
        /// <summary>
        /// Ignores the converter and returns the same localized text every time.
        /// </summary>
        public override EventTextDescription GetDescription(IToStringConverter converter)
        {
            return new EventTextDescription(Strings.UnifiedLog.EventDescriptions.EnterRealtimeDescription);
        }
    }
}

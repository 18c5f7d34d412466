/*
 * Defines raw event types: four videowall user-action events that are saved to the unified log,
 * and a device event for lost packets. Each videowall event has a fixed GUID and attributes that
 * set its save mode, localized name and event-tree path, and exclude it from scenarios. Its
 * description is a fixed localized string that uses no event data. The packet-lost event adds a
 * payload type and the previous and current packet numbers to its device stream base event.
 */
using Gardalor;
using Gardalor.Events;
using Localization;
using System;
using System.Runtime.InteropServices;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// The Guid attribute sets Type.GUID, which is the key ChannelEventTypesHelper uses to look up
    /// event descriptions, so it must stay unique and unchanged.
    /// </summary>
    [Guid("9AD4253F-85BE-4E2F-B67E-57A4CFA997FA")]
    [GardalorSerializable]
    [Serializable]
    [EventSaveable(EventSaveMode.SaveInUnifiedLog, "EnterVideowallControl", EventGenerationFrequency.OnlyOnce)]
    [EventLocalizedName("UnifiedLog.EnterVideowallControlEventName")]
    [EventTreePath("EventTree.User", "EventTree.Actions", "EventTree.Videowall")]
    [EventNotUseInScenarios]
    public class EnterVideowallControlEvent : RawEvent
    {
        /// <summary>
        /// The converter is unused because the text has no event values to format.
        /// </summary>
        public override EventTextDescription GetDescription(IToStringConverter converter)
        {
            return new EventTextDescription(Strings.UnifiedLog.EventDescriptions.EnterVideowallControlDescription);
        }
    }

    [Guid("B03D8409-DBCA-42B4-B788-BBFDF82559E4")]
    [GardalorSerializable]
    [Serializable]
    [EventSaveable(EventSaveMode.SaveInUnifiedLog, "EnterVideowallСonfigure", EventGenerationFrequency.OnlyOnce)]
    [EventLocalizedName("UnifiedLog.EnterVideowallConfigureEventName")]
    [EventTreePath("EventTree.User", "EventTree.Actions", "EventTree.Videowall")]
    [EventNotUseInScenarios]
    public class EnterVideowallConfigureEvent : RawEvent
    {
        public override EventTextDescription GetDescription(IToStringConverter converter)
        {
            return new EventTextDescription(Strings.UnifiedLog.EventDescriptions.EnterVideowallConfigureDescription);
        }
    }

    [Guid("56616BC5-FB6D-408D-A200-37A8A0583650")]
    [GardalorSerializable]
    [Serializable]
    [EventSaveable(EventSaveMode.SaveInUnifiedLog, "LeaveVideowallControl", EventGenerationFrequency.OnlyOnce)]
    [EventLocalizedName("UnifiedLog.LeaveVideowallControlEventName")]
    [EventTreePath("EventTree.User", "EventTree.Actions", "EventTree.Videowall")]
    [EventNotUseInScenarios]
    public class LeaveVideowallControlEvent : RawEvent
    {
        public override EventTextDescription GetDescription(IToStringConverter converter)
        {
            return new EventTextDescription(Strings.UnifiedLog.EventDescriptions.LeaveVideowallControlDescription);
        }
    }

    [Guid("790033CF-932E-4D6B-A801-87922D2D74CA")]
    [GardalorSerializable]
    [Serializable]
    [EventSaveable(EventSaveMode.SaveInUnifiedLog, "LeaveVideowallConfigure", EventGenerationFrequency.OnlyOnce)]
    [EventLocalizedName("UnifiedLog.LeaveVideowallConfigureEventName")]
    [EventTreePath("EventTree.User", "EventTree.Actions", "EventTree.Videowall")]
    [EventNotUseInScenarios]
    public class LeaveVideowallConfigureEvent : RawEvent
    {
        public override EventTextDescription GetDescription(IToStringConverter converter)
        {
            return new EventTextDescription(Strings.UnifiedLog.EventDescriptions.LeaveVideowallConfigureDescription);
        }
    }

    /// <summary>
    /// Unlike the videowall events, this one has no save or localization attributes. Its properties
    /// have public setters, so values are assigned after construction.
    /// </summary>
    [Guid("7E90BC0F-6B97-43A0-8E18-0828B6667065")]
    [GardalorSerializable]
    [Serializable]
    public class PacketLostDeviceEvent : DeviceStreamTypeRelatedEvent
    {
        public int PayloadType { get; set; }

        public int PreviousPacketNumber { get; set; }

        public int CurrentPacketNumber { get; set; }
    }
}

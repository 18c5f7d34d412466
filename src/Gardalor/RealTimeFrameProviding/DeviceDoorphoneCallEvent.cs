/*
 * Defines the doorphone-call event type as a RawEvent subclass with no data of its own. Its
 * attributes give a fixed Guid, a localized-name key, an event-tree path under device signals, and
 * the save key "doorphonecall" with sparse generation frequency.
 */
using System;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

using Localization;

using Gardalor.Events;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// Событие - вызов на вызывной панели
    /// </summary>
    [Serializable]
    [EventTreePath("EventTree.Device", "EventTree.Signals")]
    [EventSaveable(EventSaveMode.Opened, "doorphonecall", EventGenerationFrequency.Sparse)]
    [EventIsUsedInHttpApi]
    [EventAddToDoorphoneLogByDefault]
    [GardalorSerializable]
    [Guid("B85E15A3-0B6D-479F-938C-9CDBAE4DD3C4")]
    [EventLocalizedName("MacroscopSDK.DoorphoneCall")]
    public class DeviceDoorphoneCallEvent : RawEvent
    {
        public override EventTextDescription GetDescription(IToStringConverter converter)
        {
            // The text comes from a single localized resource string, so every call returns the
            // same description whatever the event holds.
            return new EventTextDescription(Strings.UnifiedLog.EventDescriptions.DeviceDoorphoneCallDescription);
        }
    }
}

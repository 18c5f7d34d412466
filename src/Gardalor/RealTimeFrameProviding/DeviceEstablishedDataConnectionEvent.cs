/*
 * Defines the event for an established data connection on a channel, built on
 * DeviceStreamTypeRelatedEvent. GetDescription turns the inherited StreamTypesMask into a
 * stream-type name through the supplied converter and inserts that name into a localized template.
 * The event is saved under the key "EstablishedDataConnection".
 */
using System;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

using Localization;

using Gardalor.Events;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// Установлена связь, есть данные по каналу
    /// </summary>
    [Serializable]
    [EventSaveable(EventSaveMode.Opened, "EstablishedDataConnection", EventGenerationFrequency.Normal)]
    [Guid("8EE14B08-FC12-4B0F-A11B-3C859D4F4848")]
    [EventIsUsedInHttpApi]
    [GardalorSerializable]
    [EventLocalizedName("MacroscopSDK.EtsablishedDataConnectionEvent")]
    [EventTreePath("EventTree.Device", "EventTree.Connection")]
    public class DeviceEstablishedDataConnectionEvent : DeviceStreamTypeRelatedEvent
    {
        public override EventTextDescription GetDescription(IToStringConverter converter)
        {
            string channelStreamTypeName;
            // If the converter cannot name the mask, the name becomes an empty string instead of
            // raising an error, so a description is still produced.
            if (!converter.TryConvertToChannelStreamTypeName(StreamTypesMask, out channelStreamTypeName))
                channelStreamTypeName = string.Empty;
            // The stream-type name, possibly empty, is the only argument formatted into the
            // localized template.
            return new EventTextDescription(string.Format(Strings.UnifiedLog.EventDescriptions.DeviceEstablishedDataConnectionDescription, channelStreamTypeName));
        }
    }
}

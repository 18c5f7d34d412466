/*
 * Defines the no-data-on-channel event, the counterpart of the established-connection event, with
 * the same StreamTypesMask-based description. Besides the HTTP API marker, its attributes link it
 * to two ONVIF topic strings, a signal-loss topic and a connection-lost topic. It is saved under
 * "NoDataConnection".
 */
using System;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

using Localization;

using Gardalor.Events;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// Нет данных по каналу
    /// </summary>
    [Serializable]
    [EventSaveable(EventSaveMode.Opened, "NoDataConnection", EventGenerationFrequency.Normal)]
    [EventIsUsedInHttpApi]
    [EventIsUsedInOnvif("tns1:VideoSource/SignalLoss", "apkbg:Device/ConnectionLost")]
    [EventTreePath("EventTree.Device", "EventTree.Connection")]
    [GardalorSerializable]
    [Guid("E37AC864-824F-4848-BC25-7DC87FB145C7")]
    [EventLocalizedName("MacroscopSDK.NoDataConnectionEvent")]
    public class DeviceNoDataConnectionEvent : DeviceStreamTypeRelatedEvent
    {
        public override EventTextDescription GetDescription(IToStringConverter converter)
        {
            string channelStreamTypeName;
            // When the mask has no name, an empty string is used, so the description is still
            // built and contains no stream-type text.
            if (!converter.TryConvertToChannelStreamTypeName(StreamTypesMask, out channelStreamTypeName))
                channelStreamTypeName = string.Empty;
            // The name is inserted into the localized no-data template, so the text differs from
            // the established-connection event only by the template.
            return new EventTextDescription(string.Format(Strings.UnifiedLog.EventDescriptions.DeviceNoDataConnectionDescription, channelStreamTypeName));
        }
    }
}

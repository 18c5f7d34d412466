using System;
using System.Collections.Generic;
using System.Text;
using Gardalor.Config;
using Gardalor.IpDevices;
using Gardalor.RealTimeFrameProviding;
using static Localization.Strings.Configurator;

namespace Gardalor.Configurator
{
    public static class RawEventLogHelper
    {
        /// <summary>
        /// Builds "[time, stream kinds, stream name] info comment". Every set kind flag is listed,
        /// but only one stream name.
        /// </summary>
        private static string ConstructLogRecord(ChannelStreamTypes streamTypesMask,
            string info,
            string comment = "")
        {
            var streamsInfo = new StringBuilder();

            if (streamTypesMask.IsVideo())
            {
                streamsInfo.Append(", " + LiveLogVisualizer.VideoType);
            }

            if (streamTypesMask.IsSound())
            {
                streamsInfo.Append(", " + LiveLogVisualizer.SoundType);
            }

            if (streamTypesMask.HasFlag(ChannelStreamTypes.MotionDetectorWorkingFlag))
            {
                streamsInfo.Append(", " + LiveLogVisualizer.MotionDetectionType);
            }

            if (streamTypesMask.HasFlag(ChannelStreamTypes.ExternalNotifterWorkingFlag))
            {
                streamsInfo.Append(", " + LiveLogVisualizer.IOType);
            }

            if (streamTypesMask.HasFlag(ChannelStreamTypes.AudioOutputChannel))
            {
                streamsInfo.Append(", " + LiveLogVisualizer.OutputSoundType);
            }

            // This must hold an entry for every StreamTypes value; a value matched below without
            // an entry throws KeyNotFoundException.
            var streamTypesNames = new Dictionary<StreamTypes, string>
            {
                {StreamTypes.Main, LiveLogVisualizer.MainStream},
                {StreamTypes.Alternative, LiveLogVisualizer.AlternativeStream},
                {StreamTypes.SecondAlternative, LiveLogVisualizer.SecondAlternativeStream},
                {StreamTypes.ThirdAlternative, LiveLogVisualizer.ThirdAlternativeStream}
            };

            var channelLogInfo = string.Empty;
            // Values are visited in enum order, and the break keeps only the first stream present
            // in the mask.
            foreach (StreamTypes streamType in Enum.GetValues(typeof(StreamTypes)))
            {
                // A stream counts as present if either its video bit or its sound bit is set.
                if ((streamTypesMask & (streamType.ToVideoChannelStreamType() | streamType.ToSoundChannelStreamType())) !=
                    ChannelStreamTypes.None)
                {
                    channelLogInfo = ", " + streamTypesNames[streamType];
                    break;
                }
            }

            // When comment is empty, the record ends with a trailing space.
            return string.Format("[{0}{1}{2}] {3} {4}", DateTime.Now.ToLongTimeString(), streamsInfo, channelLogInfo, info, comment);
        }

        /// <summary>
        /// Формирует строку вида:
        /// [time, VideoType, MainStream] Connection Aborted
        /// [time, VideoType, MainStream] Unauthorized Error, username
        /// </summary>
        public static string ConstructLogRecord(RawEvent rawEvent, string comment = "")
        {
            // The checks run in order and return on the first match, so a subclass must be tested
            // before its base type. Unknown event types return null, and callers must handle that.
            var deviceConnectionAttemptEvent = rawEvent as DeviceConnectionAttemptEvent;
            if (deviceConnectionAttemptEvent != null)
            {
                return ConstructLogRecord(deviceConnectionAttemptEvent.StreamTypesMask,
                    LiveLogVisualizer.ConnectionAttempt, comment);
            }

            var deviceUnauthorizedErrorEvent = rawEvent as DeviceUnauthorizedErrorEvent;
            if (deviceUnauthorizedErrorEvent != null)
            {
                // Every event except the connection attempt ignores the comment argument.
                return ConstructLogRecord(deviceUnauthorizedErrorEvent.StreamTypesMask,
                    LiveLogVisualizer.UnauthorizedError, "");
            }

            var deviceConnectionUnknownErrorEvent = rawEvent as DeviceConnectionUnknownErrorEvent;
            if (deviceConnectionUnknownErrorEvent != null)
            {
                return ConstructLogRecord(deviceConnectionUnknownErrorEvent.StreamTypesMask,
                    LiveLogVisualizer.ConnectionError, "");
            }

            var deviceNextConnectionAttemptWillBeEvent = rawEvent as DeviceNextConnectionAttemptWillBeEvent;
            if (deviceNextConnectionAttemptWillBeEvent != null)
            {
                return ConstructLogRecord(deviceNextConnectionAttemptWillBeEvent.StreamTypesMask,
                    String.Format(LiveLogVisualizer.NextConnectionAttempt, deviceNextConnectionAttemptWillBeEvent.DelayMs/1000), "");
            }

            var deviceEstablishedPhysicalConnectionEvent = rawEvent as DeviceEstablishedPhysicalConnectionEvent;
            if (deviceEstablishedPhysicalConnectionEvent != null)
            {
                return ConstructLogRecord(deviceEstablishedPhysicalConnectionEvent.StreamTypesMask,
                    LiveLogVisualizer.Connected, "");
            }

            var deviceConnectionAbortedEvent = rawEvent as DeviceConnectionAbortedEvent;
            if (deviceConnectionAbortedEvent != null)
            {
                return ConstructLogRecord(deviceConnectionAbortedEvent.StreamTypesMask,
                    LiveLogVisualizer.ConnectionAborted, "");
            }

            var deviceReceiveDataUnknownErrorEvent = rawEvent as DeviceReceiveDataUnknownErrorEvent;
            if (deviceReceiveDataUnknownErrorEvent != null)
            {
                return ConstructLogRecord(deviceReceiveDataUnknownErrorEvent.StreamTypesMask,
                    LiveLogVisualizer.ReceivingError, "");
            }

            var deviceNoDataConnectionEvent = rawEvent as DeviceNoDataConnectionEvent;
            if (deviceNoDataConnectionEvent != null)
            {
                return ConstructLogRecord(deviceNoDataConnectionEvent.StreamTypesMask,
                    LiveLogVisualizer.ConnectionLost, "");
            }

            var deviceDisconnectingEvent = rawEvent as DeviceDisconnectingEvent;
            if (deviceDisconnectingEvent != null)
            {
                return ConstructLogRecord(deviceDisconnectingEvent.StreamTypesMask,
                    LiveLogVisualizer.Disconnecting, "");
            }

            return null;
        }
    }
}

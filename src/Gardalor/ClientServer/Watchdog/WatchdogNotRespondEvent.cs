/*
 * Event raised when the watchdog stops responding. Its attributes give it a fixed type Guid, keep
 * it out of scenarios, place it under the server events tree, and save each occurrence under its
 * own storage name as a rarely generated event.
 */
using System;
using System.Runtime.InteropServices;
using Gardalor.Events;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.ClientServer.Watchdog
{
    /// <summary>
    /// Событие: сторожевой таймер не отвечает
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    [Guid("E418DFD2-6F99-45C4-9EB1-8F586336215A")]
    [EventNotUseInScenarios]
    [EventLocalizedName("Common.WatchdogEvents.WatchdogNotRespondEventName")]
    [EventTreePath("EventTree.Server", "EventTree.ServerEvents")]
    [EventSaveable(EventSaveMode.ByEvent, "watchdognotrespondevent", EventGenerationFrequency.Rarely)]
    public class WatchdogNotRespondEvent : RawEvent
    {
        public WatchdogNotRespondEvent() { }

        /// <summary>
        /// The converter is unused; the description is always the same localized string.
        /// </summary>
        public override EventTextDescription GetDescription(IToStringConverter converter)
        {
            return new EventTextDescription(Localization.Strings.UnifiedLog.EventDescriptions.WatchdogNotRespondEventDescription);
        }
    }
}

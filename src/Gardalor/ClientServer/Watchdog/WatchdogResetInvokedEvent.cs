/*
 * Event recorded when the watchdog has reset the system. It is declared like the not-respond
 * event: a fixed type Guid, excluded from scenarios, listed under server events, and saved by
 * event as rarely generated under its own storage name.
 */
using System;
using System.Runtime.InteropServices;
using Gardalor.Events;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.ClientServer.Watchdog
{
    /// <summary>
    /// Событие: сторожевой таймер выполнил перезагрузку системы
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    [Guid("750777E2-38D7-4F9D-A589-F66AFBD5EAB6")]
    [EventNotUseInScenarios]
    [EventLocalizedName("Common.WatchdogEvents.WatchdogResetInvokedEventName")]
    [EventTreePath("EventTree.Server", "EventTree.ServerEvents")]
    [EventSaveable(EventSaveMode.ByEvent, "watchdogresetinvokedevent", EventGenerationFrequency.Rarely)]
    public class WatchdogResetInvokedEvent : RawEvent
    {
        public WatchdogResetInvokedEvent() { }

        /// <summary>
        /// Ignores the converter and returns a fixed localized description.
        /// </summary>
        public override EventTextDescription GetDescription(IToStringConverter converter)
        {
            return new EventTextDescription(Localization.Strings.UnifiedLog.EventDescriptions.WatchdogResetInvokedEventDescription);
        }
    }
}
